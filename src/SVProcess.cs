using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a process (a coroutine) on a component, which ends with it. A process yields a number to
/// wait that many seconds. Execute gives the running process, which Kill stops; KillAll stops
/// every process of a component.
/// </summary>
public static class SVProcess
{
	private static readonly Dictionary<MonoBehaviour, List<IEnumerator>> _processes = new Dictionary<MonoBehaviour, List<IEnumerator>>();

	public static IEnumerator Execute(MonoBehaviour owner, IEnumerator process)
	{
		IEnumerator running = Run(process);
		List<IEnumerator> processes;
		if (!_processes.TryGetValue(owner, out processes))
		{
			processes = _processes[owner] = new List<IEnumerator>();
		}
		processes.Add(running);
		owner.StartCoroutine(running);
		return running;
	}

	public static void Kill(MonoBehaviour owner, IEnumerator process)
	{
		List<IEnumerator> processes;
		if (process != null && _processes.TryGetValue(owner, out processes) && processes.Remove(process))
		{
			owner.StopCoroutine(process);
		}
	}

	public static void KillAll(MonoBehaviour owner)
	{
		List<IEnumerator> processes;
		if (_processes.TryGetValue(owner, out processes))
		{
			_processes.Remove(owner);
			foreach (IEnumerator process in processes)
			{
				owner.StopCoroutine(process);
			}
		}
	}

	private static IEnumerator Run(IEnumerator process)
	{
		while (process.MoveNext())
		{
			object step = process.Current;
			if (step is int || step is float || step is double)
			{
				yield return new WaitForSeconds(System.Convert.ToSingle(step));
			}
			else
			{
				yield return step;
			}
		}
	}
}

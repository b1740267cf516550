using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a process (a coroutine) on a component, which ends with it. A process yields a number to
/// wait that many seconds.
/// </summary>
public static class SVProcess
{
	public static Coroutine Execute(MonoBehaviour owner, IEnumerator process)
	{
		return owner.StartCoroutine(Run(process));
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

using UnityEngine;

/// <summary>
/// The HUD bar of a holiday (a timed event with a HUD). It is locked, and shows its lock, below
/// the level it needs. A tap on the bar (the toolkit's OnClick) comes to OnTapBar, which, with
/// the bar unlocked, calls ActiveHudTap.
/// </summary>
public class HolidayHud : EventHud
{
	public string eventName;
	public int levelRequired;
	public GameObject LevelLockGroup;

	protected bool Locked
	{
		get { return SVSingletonBehaviour<SVLevelManager>.Instance.Level < levelRequired; }
	}

	public override void Setup(GameEvent ev)
	{
		base.Setup(ev);
		eventName = ev.EventName;
		Setup(eventName);
	}

	public virtual void Setup(string eventName)
	{
		UpdateProgress();
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	protected virtual void UpdateProgress()
	{
		if (LevelLockGroup != null)
		{
			LevelLockGroup.SetActive(Locked);
		}
	}

	protected virtual void ActiveHudTap()
	{
	}

	protected virtual void OnTapBar()
	{
		if (!Locked)
		{
			ActiveHudTap();
		}
	}

	private void OnClick()
	{
		OnTapBar();
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the game's screens, at once or in turn: queued screens open one at a time, each once no
/// screen is open. A purchase short of premium currency opens the out-of-currency dialog.
/// </summary>
public class DialogManager : SVSingletonBehaviour<DialogManager>
{
	private readonly Queue<Action> _queue = new Queue<Action>();
	private SVUIManager _ui;

	private void Awake()
	{
		// The screens, and their camera, are there from the start of the game.
		_ui = SVUIManager.Instance;
		SVEngineNotifications.NeedMorePremiumCurrency += OnNeedMorePremiumCurrency;
	}

	private void OnDestroy()
	{
		SVEngineNotifications.NeedMorePremiumCurrency -= OnNeedMorePremiumCurrency;
	}

	private void OnNeedMorePremiumCurrency(string itemName, string source)
	{
		OutOfCurrencyDialog.Open(source, itemName, null);
	}

	public GameObject OpenDialogByName(string dialogName)
	{
		return _ui.OpenDialogByName(dialogName);
	}

	public T OpenCustomDialog<T>() where T : Component
	{
		return _ui.OpenCustomDialog<T>();
	}

	/// <summary>
	/// Queues the opening of a screen; onOpened gets its dialog (null where it has no prefab).
	/// </summary>
	public void QueueDialogByName(string dialogName, Action<SVDialog> onOpened)
	{
		Add(() =>
		{
			GameObject dialog = OpenDialogByName(dialogName);
			if (onOpened != null)
			{
				onOpened(dialog == null ? null : dialog.GetComponent<SVDialog>());
			}
		});
	}

	/// <summary>
	/// Queues an action that opens a screen.
	/// </summary>
	public void Add(Action openDialog)
	{
		_queue.Enqueue(openDialog);
	}

	public bool AnyQueuedDialogs()
	{
		return _queue.Count > 0;
	}

	private void Update()
	{
		if (_queue.Count > 0 && !_ui.AnyOpenDialogs())
		{
			_queue.Dequeue()();
		}
	}
}

/*
 * Unity component that ties the platform back button to the game and records device details. Start
 * installs callbacks on SVHardware: one deciding whether the back button may act, one closing open
 * UI, and one asking to exit; OnDestroy clears them. The allow callback depends on FTUE state and
 * on the open dialogs. Device information from SystemInfo is written to a text file at startup and
 * kept per device name in the user blob through the IUserBlobCallbacks2 methods.
 */
using UnityEngine;
using System.IO; 
using System.Collections.Generic;
using System.Linq;

public class GameHardwareManager : MonoBehaviour, IUserBlobCallbacks2 {

	private bool _allowBackButton = false;
	public bool IsBackButtonEnabled
	{
		get { return _allowBackButton; }
	}
	/// <summary>
	/// After FTUE is complete no allow callback is installed at all; until then BackButtonEnabled
	/// decides case by case.
	/// </summary>
	public void EnableBackButton()
	{
		this._allowBackButton = true;
		SVHardware.Singleton.BackButtonEnabledCallback = null;
		if (!FTUEManager.IsFTUEComplete())
		{
			SVHardware.Singleton.BackButtonEnabledCallback = this.BackButtonEnabled;
		}
	}

	/// <summary>
	/// Installs a callback that always refuses, and clears the flag that DismissUI checks.
	/// </summary>
	public void DisableBackButton()
	{
		this._allowBackButton = false;
		SVHardware.Singleton.BackButtonEnabledCallback = null;
		SVHardware.Singleton.BackButtonEnabledCallback = this.BackButtonDisabled;
	}

	/// <summary>
	/// Outside FTUE the back button is allowed. In the forced FTUE quest state any open dialog
	/// blocks it, unless the last one from GetOpenDialogs is a FriendsConnectDialog whose close
	/// button is active in the hierarchy; other FTUE states allow it.
	/// </summary>
	private bool BackButtonEnabled()
	{
		if (!FTUEManager.IsFTUEActive())
			return true;

		bool allow = true;

		var stateManager = SVSingletonBehaviour<SVGameStateManager>.Instance;
		if (stateManager != null)
		{
			var forcedQuestFlowState = SVGlobals.GetManager<ForcedQuestFlowState>();

			if (stateManager.CurrentState() == forcedQuestFlowState)
			{ // We're in the FTUE quest
				SVUIManager uim = SVUIManager.Instance;
				if (uim != null)
				{
					if (uim.AnyOpenDialogs())
					{
						allow = false;
						
						SVDialog dialog = uim.GetOpenDialogs().Last<SVDialog>();
						
						FriendsConnectDialog friendsConnectDialog = dialog.gameObject.GetComponent<FriendsConnectDialog>();
						
						if (friendsConnectDialog != null && friendsConnectDialog.CloseButton.activeInHierarchy)
						{
							allow = true;
						}
					}
				}
			}
		}

		return allow;
	}

	private bool BackButtonDisabled()
	{
		return false;
	}
	
	/// <summary>
	/// With the back button disabled it returns true without touching any UI, and during FTUE it
	/// returns false. Otherwise it closes each open item it finds in turn (toaster, selected
	/// entity, tool UI, pick window, vacuum), not only the first, and reports whether any was
	/// closed.
	/// </summary>
	private bool DismissUI()
	{
		if (!_allowBackButton)
		{
			return true;
		}
		if (FTUEManager.IsFTUEActive())
			return false;

		bool uiDismissed = false;

		// Toaster open?
		if (SVToaster.ActiveToaster != null)
		{
			SVToaster.DismissToaster(SVToaster.ActiveToaster);
			uiDismissed = true;
		}

		// Is there an entity selected?
		if (EntityPlacementController.Instance.IsEntitySelected())
		{
			EntityPlacementController.Instance.PlacementDone(false);
			uiDismissed = true;
		}

		// Is the tool UI open?
		if (ToolInteractController.Instance.toolUIElement != null) 
		{
			ToolInteractController.Instance.EndInteractionMode ();
			uiDismissed = true;
		}

		// Is the pick window open?
		var pickWindowManager = SVSingletonBehaviour<PickWindowManager>.Instance;
		if (pickWindowManager != null && pickWindowManager.IsPickWindowOpen())
		{
			pickWindowManager.ShutdownPickWindow();
			uiDismissed = true;
		}

		// Is the vacuum cleaner open?
		if (GloomVacuumController.Instance.IsToolVisibleInScene()) {
			GloomVacuumController.Instance.EndInteractionMode (false);
			uiDismissed = true;
		}

		return uiDismissed;
	}

	/// <summary>
	/// Opens a localized exit confirmation; button 0 returns to the home screen and closes the
	/// dialog, while button 1 has no callback.
	/// </summary>
	public void BackButtonExit()
	{
		SVGenericMultifunctionDialog confirmDialog = SVGenericMultifunctionDialog.OpenLocalized(
			"ExitGameConfirmationTitle",
			"ExitGameConfirmationBody", 
			new string[] { "ExitGameConfirmButton", "ExitGameCancelButton" }
			);
		confirmDialog.SetButtonCallbacks(new System.Action[]
		{
			() => {
				SVPlugin.ReturnToHomescreen();
				confirmDialog.Close();
			},
			null
		});
		// Maps the hardware back button to index 1, the cancel entry.
		confirmDialog.HardwareBackButtonIndex = 1;

		
	}

	public static void PerformGarbageCollection ()
	{

		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();


	}

	/// <summary>
	/// Runs when chunk entities finish loading, to unload unused assets and collect garbage.
	/// </summary>
	private void OnEntitiesLoaded ()
	{
		PerformGarbageCollection();
	}

	private void OnGameDidLoad()
	{
		SVUIManager.Instance.UseDynamicDoobers = false; // Don't use the peek and pop effect for doobers when the game is opened. Nothing's in it's place yet. 
	}

	/// <summary>
	/// Registration happens in Awake, ahead of this component's Start.
	/// </summary>
	public void Awake ()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	void Start ()
	{
		DumpHardwareSettings ();
		EnableBackButton();
		SVHardware.Singleton.DismissUICallback			= this.DismissUI;
		SVHardware.Singleton.BackButtonExitCallback		= this.BackButtonExit;
		SVEntityChunkManager.LoadAddedEntitiesComplete	+= this.OnEntitiesLoaded;

		// Fixed time step in seconds: 0.1 gives 10 FixedUpdate steps per second of game time.
		Time.fixedDeltaTime								= 0.1f;

		SVEngineNotifications.GameDidLoad += this.OnGameDidLoad;
      	SVEngineNotifications.OnDestroyAll += this.OnDestroyAll;
	}

	/// <summary>
	/// Undoes each subscription and callback set up in Start and EnableBackButton.
	/// </summary>
	private void OnDestroy () 
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete			-= this.OnEntitiesLoaded;
		SVEngineNotifications.GameDidLoad                       -= this.OnGameDidLoad;
      	SVEngineNotifications.OnDestroyAll                      -= this.OnDestroyAll;
		SVHardware.Singleton.BackButtonEnabledCallback			= null;
		SVHardware.Singleton.DismissUICallback					= null;
		SVHardware.Singleton.BackButtonExitCallback				= null;
	}

    private void OnDestroyAll()
    {
        SVGameNotifications.RaiseEnableGameBoard(true);
    }

	private void DumpHardwareSettings()
	{
		// Rewritten on each start, one name=value line per property.
		string filepath = Path.Combine(Application.persistentDataPath, "HardwareSettings.txt");
		
		// Create truncates the file, so a shorter dump leaves none of the old one's bytes.
		using (FileStream fs = System.IO.File.Create(filepath))
		{
			TextWriter tw = new StreamWriter(fs);
			// Forces Unix line endings on every platform; the header's own \n plus WriteLine
			// leaves a blank line after it.
			tw.NewLine = "\n";
			
			tw.WriteLine("Graphics Information\n");
			tw.WriteLine("deviceModel=" + SystemInfo.deviceModel);
			tw.WriteLine("deviceName=" + SystemInfo.deviceName);
			tw.WriteLine("deviceType=" + SystemInfo.deviceType);
			tw.WriteLine("graphicsDevicID=" + SystemInfo.graphicsDeviceID);
			tw.WriteLine("graphicsDeviceName=" + SystemInfo.graphicsDeviceName);
			tw.WriteLine("graphicsDeviceVendor=" + SystemInfo.graphicsDeviceVendor);
			tw.WriteLine("graphicsDeviceVendorID=" + SystemInfo.graphicsDeviceVendorID);
			tw.WriteLine("graphicsDeviceVersion=" + SystemInfo.graphicsDeviceVersion);
			tw.WriteLine("graphicsMemorySize=" + SystemInfo.graphicsMemorySize);
			tw.WriteLine("graphicsPixelFillrate=" + SystemInfo.graphicsPixelFillrate);
			tw.WriteLine("graphicsShaderLevel=" + SystemInfo.graphicsShaderLevel);
			tw.WriteLine("npotSupport=" + SystemInfo.npotSupport);
			tw.WriteLine("operatingSystem=" + SystemInfo.operatingSystem);
			tw.WriteLine("processorCount=" + SystemInfo.processorCount);
			tw.WriteLine("processorType=" + SystemInfo.processorType);
			tw.WriteLine("supportedRenderTargetCount=" + SystemInfo.supportedRenderTargetCount);
			tw.WriteLine("supports3DTextures=" + SystemInfo.supports3DTextures);
			tw.WriteLine("supportsAccelerometer=" + SystemInfo.supportsAccelerometer);
			tw.WriteLine("supportsComputeShaders=" + SystemInfo.supportsComputeShaders);
			tw.WriteLine("supportsGyroscope=" + SystemInfo.supportsGyroscope);
			tw.WriteLine("supportsImageEffects=" + SystemInfo.supportsImageEffects);
			tw.WriteLine("supportsInstancing=" + SystemInfo.supportsInstancing);
			tw.WriteLine("supportsLocationService=" + SystemInfo.supportsLocationService);
			tw.WriteLine("supportsRenderTextures=" + SystemInfo.supportsRenderTextures);
			tw.WriteLine("supportsRenderToCubemap=" + SystemInfo.supportsRenderToCubemap);
			tw.WriteLine("supportsShadows=" + SystemInfo.supportsShadows);
			tw.WriteLine("supportsSparseTextures=" + SystemInfo.supportsSparseTextures);
			tw.WriteLine("supportsStencil=" + SystemInfo.supportsStencil);
			tw.WriteLine("supportsVibration=" + SystemInfo.supportsVibration);
			tw.WriteLine("systemMemorySize=" + SystemInfo.systemMemorySize);
			
			// The StreamWriter buffers its output and is never disposed, so this flush is what
			// moves the text into the file before it closes.
			tw.Flush();
			fs.Close();
		}
	}

	private static int _isAdreno225 = -1;
	public static bool IsAdreno225
	{
		get
		{
			// -1 means not yet checked; the name is tested once and cached as 1 or 0.
			if (_isAdreno225 == -1)
			{
				// Lowercases and splits on whitespace, so both words must appear as whole tokens:
				// "Adreno (TM) 225" matches, "Adreno 2250" does not.
				string[] supportedNames = SystemInfo.graphicsDeviceName.ToLower().Split();
				if (supportedNames.Contains("adreno") && supportedNames.Contains("225"))
				{
					_isAdreno225 = 1;
				}
				else
				{
					_isAdreno225 = 0;
				}
			}

			return _isAdreno225 == 1;
		}
		private set {}
	}
	
	private Dictionary<string, object> hardwareDictionary;
	
	/// <summary>
	/// Stores a fresh snapshot under the current device name and returns the whole dictionary, so
	/// entries restored for other device names are saved again alongside it.
	/// </summary>
	public Dictionary<string, object> GetBlobDataToSave ()
	{
		if (hardwareDictionary == null)
			hardwareDictionary = new Dictionary<string, object>();
		
		Dictionary<string, object> tmp = new Dictionary<string, object>();
		
		tmp["deviceName"]				= SystemInfo.deviceName;
		tmp["deviceModel"]				= SystemInfo.deviceModel;
		tmp["deviceType"]				= SystemInfo.deviceType;
		tmp["graphicsDevicID"]			= SystemInfo.graphicsDeviceID;
		tmp["graphicsDeviceName"]		= SystemInfo.graphicsDeviceName;
		tmp["graphicsDeviceVendor"]		= SystemInfo.graphicsDeviceVendor;
		tmp["graphicsDeviceVendorID"]	= SystemInfo.graphicsDeviceVendorID;
		tmp["graphicsDeviceVersion"]	= SystemInfo.graphicsDeviceVersion;
		tmp["graphicsMemorySize"]		= SystemInfo.graphicsMemorySize;
		tmp["graphicsPixelFillrate"]	= SystemInfo.graphicsPixelFillrate;
		tmp["graphicsShaderLevel"]		= SystemInfo.graphicsShaderLevel;
		tmp["npotSupport"]				= SystemInfo.npotSupport;
		tmp["operatingSystem"]			= SystemInfo.operatingSystem;
		tmp["processorCount"]			= SystemInfo.processorCount;
		tmp["processorType"]			= SystemInfo.processorType;
		tmp["supportedRenderTargetCount"] = SystemInfo.supportedRenderTargetCount;
		tmp["supports3DTextures"]		= SystemInfo.supports3DTextures;
		tmp["supportsAccelerometer"]	= SystemInfo.supportsAccelerometer;
		tmp["supportsComputeShaders"]	= SystemInfo.supportsComputeShaders;
		tmp["supportsGyroscope"]		= SystemInfo.supportsGyroscope;
		tmp["supportsImageEffects"]		= SystemInfo.supportsImageEffects;
		tmp["supportsInstancing"]		= SystemInfo.supportsInstancing;
		tmp["supportsLocationService"]	= SystemInfo.supportsLocationService;
		tmp["supportsRenderTextures"]	= SystemInfo.supportsRenderTextures;
		tmp["supportsRenderToCubemap"]	= SystemInfo.supportsRenderToCubemap;
		tmp["supportsShadows"]			= SystemInfo.supportsShadows;
		tmp["supportsSparseTextures"]	= SystemInfo.supportsSparseTextures;
		tmp["supportsStencil"]			= SystemInfo.supportsStencil;
		tmp["supportsVibration"]		= SystemInfo.supportsVibration;
		tmp["systemMemorySize"]			= SystemInfo.systemMemorySize;
		
		hardwareDictionary[SystemInfo.deviceName] = tmp;
		
		return hardwareDictionary;
	}
	
	
	/// <summary>
	/// Adopts the given dictionary as is; the next save adds or replaces only the current device's
	/// entry.
	/// </summary>
	public void RestoreFromBlobData (Dictionary<string, object> dict)
	{
		hardwareDictionary = dict;
	}
}

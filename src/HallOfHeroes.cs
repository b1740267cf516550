/*
 * Runs a two-view Unity scene, a book index and a scrolling wall of story segments, and switches
 * between them by enabling one camera and one root object per ViewState through the State setter.
 * Awake builds the cameras and index from prefabs, pushes a HallOfHeroesState and counts open
 * dialogs through engine notifications; OnDestroy undoes each of these and starts a save.
 * LateUpdate lays out each wall segment from the position of the id object it was created for,
 * while Update eases the hall camera forward during user drags. Static helpers build uppercase
 * inventory flag names from book, fragment and name and read or write them through
 * GameInventoryManager. Open, Close and FadeToState run their work inside a shared fade sequence
 * guarded by the static _bFading flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Wellezo.Zdk;
using Wellezo.Zdk.ZLocalization;

public class HallOfHeroes : MonoBehaviour, IGestureListener
{
	#region Inspector Variables

	public GameObject HallCameraPrefab;
	public GameObject IndexCameraPrefab;
	public GameObject IndexPrefab;
	public GameObject IndexPagePrefab;
	public GameObject WallSegments;
	public GameObject WallPrefab;
	public GameObject Background;
	/// <summary>
	/// Degrees of Z rotation applied to Background per unit of scroll percentage, after OnScroll
	/// divides the change by the page count.
	/// </summary>
	public float BackgroundRotation;
	/// <summary>
	/// LateUpdate places each segment at (GridOffset, 0, 0) plus its id's position scaled by
	/// GridScale.
	/// </summary>
	public float GridOffset;
	public float GridScale;
	/// <summary>
	/// Distance along the hall camera's forward axis reached at full drag; Update eases toward it
	/// over CameraLerpTime once a drag has lasted CameraLerpDelay.
	/// </summary>
	public float CameraLerpPos;
	public float CameraLerpAngle;
	public float CameraLerpDelay;
	public float CameraLerpTime;
	public string SoundOpenBook;
	public string SoundMusic;
	public float MusicFadeRate;
	public Color FanfareBackgroundColor;
	public Color FanfareGlassColor;
	/// <summary>
	/// Seconds for each of the two fanfare passes; zero or below falls back to the current frame's
	/// delta time.
	/// </summary>
	public float FanfareRate;
	/// <summary>
	/// Hold between the fanfare's forward and reverse passes, clamped at zero.
	/// </summary>
	public float FanfareDelay;
	public string FanfareSoundId;

	#endregion

	#region Public Variables

	/// <summary>
	/// Awake fills no camera or object for Unknown, so assigning it hides every view.
	/// </summary>
	public enum ViewState
	{
		Unknown,
		Index,
		Hall,
		Count
	}

	/// <summary>
	/// Raised by the State setter after the cameras and objects have been switched.
	/// </summary>
	public delegate void ViewStateChange( ViewState state );

	public HallOfHeroesDialog Dialog { get; set; }

	public bool BookIsOpen { get; set; }

	#endregion

	#region Private Variables

	/// <summary>
	/// Maps each id object given to SetupStory to the wall segment made for it; LateUpdate copies
	/// the id's position and active state onto the segment every frame.
	/// </summary>
	private Dictionary<GameObject,GameObject> _segment;
	private HallOfHeroesState _gameState;
	/// <summary>
	/// Number of UI dialogs open on top of the hall; while it is positive HandleGesture declines
	/// gestures and the fanfare leaves Dialog faded.
	/// </summary>
	private int _overlayCount;

	/// <summary>
	/// -1 means no baseline yet, so the first OnScroll call only records the percentage.
	/// </summary>
	private float _scrollPercentage;

	private bool _dragging;
	/// <summary>
	/// Running clock, summed from Time.deltaTime since this component started updating.
	/// </summary>
	private float _time;
	/// <summary>
	/// Value of _time when the current user drag began.
	/// </summary>
	private float _dragStart;
	/// <summary>
	/// Eased drag amount between 0 and CameraLerpTime that Update turns into the hall camera's
	/// offset.
	/// </summary>
	private float _dragTime;

	/// <summary>
	/// Two extra segments made in Awake and kept out of _segment; LateUpdate sets them one item
	/// width past the outermost active stories.
	/// </summary>
	private GameObject _minBorder;
	private GameObject _maxBorder;

	/// <summary>
	/// Static, so it is shared by every instance and by the static Open and Close; set from the
	/// start of Fade until its final tween completes.
	/// </summary>
	private static bool _bFading = false;

	private Camera[] _stateCamera;
	private GameObject[] _stateObject;

	private GameObject _indexBook;

	private Camera _camera;

	private float _spacing;

	private ViewState _viewState = ViewState.Unknown;

	private static bool _unlockAllWindows;

	/// <summary>
	/// Set on application quit so OnDestroy skips the save it would otherwise start.
	/// </summary>
	private bool exitingNow;

	#endregion

	#region Public Accessors

	public static bool Fading
	{
		get
		{
			return _bFading;
		}
		set
		{
			_bFading = value;
		}
	}

	/// <summary>
	/// The setting is cast to int; Open compares the player's level against it.
	/// </summary>
	public static int EligibilityLevel
	{
		get
		{
			return (int)SVProtoDatabase.GetSetting( "HallOfHeroesEligibilityLevel" );
		}
	}

	/// <summary>
	/// True only while the manager's current game state is a HallOfHeroesState, such as the one
	/// Awake pushes.
	/// </summary>
	public static bool IsActive
	{
		get
		{
			SVGameState state = SVSingletonBehaviour<SVGameStateManager>.Instance.CurrentState();
			if ( state is HallOfHeroesState )
			{
				return true;
			}
			return false;
		}
	}

	public static bool AllWindowsUnlocked { get { return _unlockAllWindows; } }

	/// <summary>
	/// All three checks must pass; the two runtime values default to true when absent.
	/// </summary>
	public static bool UseDepthOfField
	{
		get 
		{
			// On Kindle Fire, Depth of Field shader isn't compatible - use Screen Fader instead
			if ( WellezoConstants.Manufacturer == WellezoConstants.Amazon )
				return false;

			if ( !SVZRuntime.Values.GetOrDefault( "UseDepthOfFieldAndroid", true ) )
				return false;

			return SVZRuntime.Values.GetOrDefault( "UseDepthOfField", true );
		}
	}

	/// <summary>
	/// The setter turns off every state camera and object, then turns on the pair stored at the new
	/// state's index, so at most one view is visible. Assigning the current state again still
	/// reruns the switch and raises OnViewStateChange.
	/// </summary>
	public ViewState State
	{
		get { return _viewState; }
		set
		{
			_viewState = value;
			foreach ( Camera cam in _stateCamera )
			{
				// Turn off all cameras
				if ( cam != null ) cam.gameObject.SetActive( false );
			}
			foreach ( GameObject go in _stateObject )
			{
				// Turn off all objects
				if ( go != null ) go.SetActive( false );
			}
			// _camera becomes the active view's camera, which HandleGesture uses for tap raycasts;
			// it is null for Unknown.
			_camera = _stateCamera[ (int)_viewState ];
			if ( _camera != null ) _camera.gameObject.SetActive( true );
			if ( _stateObject[ (int)_viewState ] != null ) _stateObject[ (int)_viewState ].SetActive( true );

			if ( OnViewStateChange != null ) OnViewStateChange( _viewState );
		}
	}

	public GameObject IndexBook
	{
		get { return _indexBook; }
	}

	public Camera Camera
	{
		get { return _camera; }
	}

	public ViewStateChange OnViewStateChange;

	#endregion

	#region MonoBehaviour Functions

	/// <summary>
	/// The state arrays must be filled before State is first assigned below, and the game state is
	/// created only when HallCameraPrefab is set.
	/// </summary>
	void Awake()
	{
		SVCloudSync.Disabled = true;

		GameHardwareManager.PerformGarbageCollection();

		// Indexed by (int)ViewState; sized by Count to cover Unknown, Index and Hall, so Count must
		// never be assigned to State or the lookup overflows.
		_stateCamera = new Camera[ (int)ViewState.Count ];
		_stateObject = new GameObject[ (int)ViewState.Count ];

		if ( HallCameraPrefab != null )
		{
			GameObject go = Instantiate( HallCameraPrefab ) as GameObject;
			// The game state lives on the hall camera's instance, so DestroyCamera destroying that
			// root in OnDestroy removes it too.
			_stateCamera[ (int)ViewState.Hall ] = go.GetComponent<Camera>();

			_gameState = go.gameObject.AddComponent<HallOfHeroesState>();
			_gameState.Hall = this;
			_gameState.guiTouchSwallow = false;
		}

		if ( IndexCameraPrefab != null )
		{
			GameObject go = Instantiate( IndexCameraPrefab ) as GameObject;
			// The index camera is found among the instance's children; OpenBook plays animations
			// on this camera's parent.
			_stateCamera[ (int)ViewState.Index ] = go.GetComponentInChildren<Camera>();
		}

		if ( IndexPrefab != null )
		{
			GameObject go = Instantiate( IndexPrefab ) as GameObject;
			_stateObject[ (int)ViewState.Index ] = go;
			// Parented under this object, so the FindChild lookups below, which walk this object's
			// hierarchy, can reach objects inside it.
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
		}

		// WallSegments is a scene object rather than an instance, so the Hall view simply toggles
		// it.
		_stateObject[ (int)ViewState.Hall ] = WallSegments;

		// Runs the setter once so every camera and object starts inactive until FadeToState picks
		// a view.
		State = ViewState.Unknown;
		BookIsOpen = false;

		_indexBook = FindChild( gameObject, "Book_Root" );
		if ( _indexBook != null )
		{
			if ( IndexPagePrefab != null )
			{
				GameObject go = Instantiate( IndexPagePrefab ) as GameObject;
				go.name = "Book_PageTurn";
				go.transform.parent = _indexBook.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = Vector3.one;
				go.SetActive( false );
			}

			GameObject trigger = FindChild( _indexBook, "BookCollider" );
			// A tap opens the book only when the index camera exists, records HOH_TapToOpen (which
			// Reset clears) and then clears TapAction so later taps do nothing.
			MeshTapper.Create( trigger, "BookCollider", delegate ( MeshTapper tapper )
			{
				if ( _stateCamera[ (int)ViewState.Index ] != null )
				{
					GameInventoryManager.Instance.SetFlag( "HOH_TapToOpen", 1 );
					OpenBook();
					tapper.TapAction = null;
				}
			} );
		}

		// Popped again in OnDestroy; IsActive reports true while this state is current.
		SVSingletonBehaviour<SVGameStateManager>.Instance.PushGameState( _gameState );

		_segment = new Dictionary<GameObject,GameObject>();
		_overlayCount = 0;

		SVEngineNotifications.UIOpenDialog += UIOpenDialogCallback;
		SVEngineNotifications.UICloseDialog += UICloseDialogCallback;

		_scrollPercentage = -1;
		_dragging = false;
		_spacing = 0;

		// Created before any story segment, so they are not keyed in _segment.
		_minBorder = CreateSegment();
		_maxBorder = CreateSegment();

		if ( SVSingletonBehaviour<SVSoundManager>.Instance != null )
		{
			SVSingletonBehaviour<SVSoundManager>.Instance.FadeMusic( SoundMusic, MusicFadeRate );
		}
		foreach ( Camera cam in _stateCamera )
		{
			if ( cam != null )
			{
				PassThroughEffect.Apply( cam.gameObject );
			}
		}
	}

	void OnApplicationQuit()
	{
		// This is called when the application is going to exit
		exitingNow = true;
	}

	/// <summary>
	/// Reverses Awake: unsubscribes, pops the game state, destroys the camera roots and fades back
	/// to the sound manager's music before saving.
	/// </summary>
	void OnDestroy()
	{
		SVEngineNotifications.UIOpenDialog -= UIOpenDialogCallback;
		SVEngineNotifications.UICloseDialog -= UICloseDialogCallback;

		if ( SVSingletonBehaviour<SVGameStateManager>.Instance != null )
		{
			SVSingletonBehaviour<SVGameStateManager>.Instance.PopGameState();
		}

		foreach ( Camera cam in _stateCamera )
		{
			DestroyCamera( cam );
		}

		if ( SVSingletonBehaviour<SVSoundManager>.Instance != null )
		{
			// Returns to whatever music id the sound manager holds, at the same rate used to fade
			// in the hall music.
			SVSingletonBehaviour<SVSoundManager>.Instance.FadeMusic( SVSingletonBehaviour<SVSoundManager>.Instance.musicSoundEventId, MusicFadeRate );
		}

		GameHardwareManager.PerformGarbageCollection();

		if ( SVSingletonBehaviour<SVGameManager>.Instance != null && !exitingNow )
		{
			SVSingletonBehaviour<SVGameManager>.Instance.ImmediatelySaveUserBlobAndStartSync();
		}
	}

	/// <summary>
	/// When positive, spacing times GridScale caps the item width LateUpdate uses for the borders;
	/// at 0 the width comes only from gaps between stories.
	/// </summary>
	public void SetSpacing( float spacing )
	{
		_spacing = spacing;
	}

	public GameObject GetSegment( GameObject id )
	{
		GameObject segment;
		if ( _segment.TryGetValue( id, out segment ) )
			return segment;
		return null;
	}

	/// <summary>
	/// The instance is parented only when WallSegments is set; otherwise it is returned where
	/// Instantiate left it.
	/// </summary>
	public GameObject CreateSegment()
	{
		GameObject go = Instantiate( WallPrefab ) as GameObject;
		if ( go != null && WallSegments != null )
		{
			Transform trans = go.transform;
			trans.parent = WallSegments.transform;
			trans.localPosition = Vector3.zero;
			trans.localRotation = Quaternion.identity;
			trans.localScale = Vector3.one;
			// Copying the parent's layer puts segments under the same camera culling mask that
			// HandleGesture uses as its raycast mask.
			go.layer = WallSegments.layer;
		}
		return go;
	}

	/// <summary>
	/// One segment per id: a repeated call reuses the existing segment, reactivates it and sets up
	/// its card again with the current Dialog and story.
	/// </summary>
	public void SetupStory( GameObject id, int index, ProtoStoryBook story )
	{
		GameObject segment = null;
		if ( !_segment.TryGetValue( id, out segment ) )
		{
			segment = CreateSegment();
			_segment.Add( id, segment );
		}

		// In the Hall view LateUpdate overrides this each frame with the id's activeInHierarchy.
		segment.SetActive( true );

		HallOfHeroesCard card = segment.GetComponentInChildren<HallOfHeroesCard>();
		if ( card != null )
		{
			card.Dialog = Dialog;
			card.Setup( story );
		}
	}

	/// <summary>
	/// Example: GridScale 0.5 and SetSpacing(4) cap the width at 2; walls at x 1, 4 and 5 give gaps
	/// 3 and 1, so the width is 1 and the borders go to 0 and 6.
	/// </summary>
	void LateUpdate()
	{
		if ( State == ViewState.Hall )
		{
			float minStoryX = float.MaxValue;
			float maxStoryX = float.MinValue;
			float itemWidth = ( _spacing > 0 ) ? _spacing * GridScale : float.MaxValue;
			float previousStoryX = float.MaxValue;

			// Z of each id is dropped below, so only its x and y drive layout.
			Vector3 offset = new Vector3( GridOffset, 0, 0 );
			foreach ( KeyValuePair<GameObject,GameObject> obj in _segment )
			{
				if ( obj.Key != null )
				{
					Vector3 position = obj.Key.transform.position;
					// Example: GridOffset 2, GridScale 0.5 and an id at x 10 put the wall at local
					// x 7.
					position.z = 0;
					Vector3 wallPosition = offset + position * GridScale;
					obj.Value.transform.localPosition = wallPosition;
					obj.Value.SetActive( obj.Key.activeInHierarchy );

					if ( obj.Key.activeInHierarchy )
					{
						minStoryX = Math.Min( wallPosition.x, minStoryX );
						maxStoryX = Math.Max( wallPosition.x, maxStoryX );
					}

					// Gaps are taken between neighbours in dictionary enumeration order and
					// include inactive ids; the first entry's gap against float.MaxValue leaves
					// the cap unchanged.
					itemWidth = Math.Min( itemWidth, Math.Abs( wallPosition.x - previousStoryX ) );
					previousStoryX = wallPosition.x;
				}
			}

			// Border positions are local to WallSegments, the same space as the segment positions
			// set above.
			if ( _minBorder != null )
				_minBorder.transform.localPosition = new Vector3( minStoryX - itemWidth, 0, 0 );
			if ( _maxBorder != null )
				_maxBorder.transform.localPosition = new Vector3( maxStoryX + itemWidth, 0, 0 );
		}
	}

	/// <summary>
	/// _dragTime grows by deltaTime only once a drag has lasted longer than CameraLerpDelay, and is
	/// capped at CameraLerpTime.
	/// </summary>
	void Update()
	{
		_time += Time.deltaTime;
		if ( _dragging )
		{
			if ( _time - _dragStart > CameraLerpDelay )
			{
				_dragTime += Time.deltaTime;
			}
			_dragTime = Mathf.Min( _dragTime, CameraLerpTime );
		}
		else if ( _dragTime > 0 )
		{
			// After release it falls at twice the rate, so a full 1 second ramp unwinds in 0.5
			// seconds.
			_dragTime -= Time.deltaTime * 2;
			_dragTime = Mathf.Max( _dragTime, 0 );
		}

		if ( State == ViewState.Hall && _dragTime > 0 )
		{
			// Example: CameraLerpTime 1 and CameraLerpPos 2 with _dragTime 0.5 give sin(pi/4) of
			// about 0.707, placing the camera at local z -1.41; at full drag it reaches -2.
			float lerpValue = Mathf.Clamp01( _dragTime / CameraLerpTime );
			float point = -Mathf.Sin( 0.5f * Mathf.PI * lerpValue );
			_stateCamera[ (int)ViewState.Hall ].gameObject.transform.localPosition = Vector3.forward * ( point * CameraLerpPos ); 
		}
	}

	#endregion

	#region Delegates

	void UIOpenDialogCallback( string dialogId )
	{
		++_overlayCount;
	}

	void UICloseDialogCallback( string dialogId )
	{
		if ( _overlayCount > 0 )
		{
			--_overlayCount;
		}
	}

	#endregion

	#region Hall Of Heroes Functions

	/// <summary>
	/// Only the Hall view reacts, and the baseline persists across calls, so each call rotates by
	/// the change since the previous one.
	/// </summary>
	public void OnScroll( float percentage, int pages )
	{
		if ( State != ViewState.Hall ) return;

		if ( _scrollPercentage == -1 )
		{
			_scrollPercentage = percentage;
			return;
		}

		// Zero or negative page counts are treated as one page so the division below is defined.
		if ( pages <= 0 ) pages = 1;

		// Example: pages 4 and a move from 0.2 to 0.6 give 0.1; with BackgroundRotation 90 the
		// background turns -9 degrees about Z.
		float deltaPercentage = ( percentage - _scrollPercentage ) / pages;
		_scrollPercentage = percentage;

		if ( Background != null )
		{
			Background.transform.Rotate( Vector3.forward * deltaPercentage * -BackgroundRotation );
		}
	}

	/// <summary>
	/// The camera ease reacts only to user drags, while the cards receive the raw dragging flag
	/// either way.
	/// </summary>
	public void PageDragging( bool dragging, bool userinput )
	{
		_dragging = ( dragging && userinput );

		if ( _dragging )
			_dragStart = _time;

		if ( State == ViewState.Hall )
		{
			HallOfHeroesCard[] cards = WallSegments.GetComponentsInChildren<HallOfHeroesCard>( true );
			foreach ( HallOfHeroesCard card in cards )
			{
				// Includes inactive cards, since GetComponentsInChildren is called with true.
				card.OnDrag( dragging );
			}
		}
	}

	#endregion

	#region IGestureListener

	/// <summary>
	/// Returning true consumes the gesture. Every gesture is swallowed while a fade runs; with
	/// overlay dialogs open, none is handled.
	/// </summary>
	public bool HandleGesture( SVGestureEvent gesture )
	{
		if ( _bFading )
			return true;

		if ( _overlayCount > 0 )
			return false;

		if ( gesture is SVTapEvent && _camera != null )
		{
			Vector3 screenPoint = new Vector3( gesture.Position.x, gesture.Position.y, _camera.nearClipPlane );
			Vector3 viewportPosition = _camera.ScreenToViewportPoint( screenPoint );
			// Taps outside the current camera's viewport rectangle are left to other listeners.
			if ( viewportPosition.x < 0 || viewportPosition.x > 1 || viewportPosition.y < 0 || viewportPosition.y > 1 )
			{
				return false;
			}

			Ray ray = _camera.ScreenPointToRay( screenPoint );
			// Only layers this camera renders can be hit, up to its far clip distance.
			int layerMask = _camera.cullingMask;
			RaycastHit hit;
			if ( !Physics.Raycast( ray, out hit, _camera.farClipPlane, layerMask ) )
			{
				return false;
			}
			GameObject go = hit.collider.gameObject;
			if ( go != null )
			{
				// DontRequireReceiver lets a collider without an OnTap handler still count as
				// handled, so the method returns true.
				go.SendMessage( "OnTap", screenPoint, SendMessageOptions.DontRequireReceiver );
				return true;
			}
			return false;
		}
		return false;
	}

	#endregion

	#region State Functions

	/// <summary>
	/// In every branch the action runs after the state switch; with the state unchanged it runs
	/// alone, without rerunning the setter.
	/// </summary>
	public void FadeToState( ViewState state, Action action )
	{
		if ( state != State )
		{
			// The first switch away from Unknown and any switch during a running fade happen at
			// once; Fade ignores calls while _bFading is set, so calling it then would drop the
			// action.
			if ( !_bFading && State != ViewState.Unknown )
			{
				Fade( delegate ()
				{
					State = state;
					action();
				} );
			}
			else
			{
				State = state;
				action();
			}
		}
		else
		{
			action();
		}
	}

	#endregion

	#region Private Functions

	/// <summary>
	/// Climbs to the topmost parent so the whole instantiated camera prefab is destroyed, including
	/// the HallOfHeroesState added to the hall camera.
	/// </summary>
	private void DestroyCamera( Camera cam )
	{
		Transform transform = ( cam != null ) ? cam.transform : null;
		if ( transform != null )
		{
			while ( transform.parent )
			{
				transform = transform.parent;
			}
			UnityEngine.Object.Destroy( transform.gameObject );
		}
	}

	/// <summary>
	/// Returns the first fragment whose name matches, or null when the book or fragment is not
	/// found.
	/// </summary>
	public static ProtoStoryBookFragment GetFragment( string story, string fragment )
	{
		ProtoStoryBook data = SVProtoDatabase.GetDataByTypeAndId<ProtoStoryBook>( story );
		if ( data == null ) return null;
		foreach ( ProtoStoryBookFragment frag in data.fragments )
		{
			if ( frag.name == fragment )
				return frag;
		}
		return null;
	}

	/// <summary>
	/// Example: ("Tale", "f1", "placed") gives "TALE_F1_PLACED", and a null or empty fragment gives
	/// "TALE_PLACED"; an empty book or name yields null.
	/// </summary>
	public static string GetFlagName( string book, string fragment, string name )
	{
		if ( string.IsNullOrEmpty( book ) || string.IsNullOrEmpty( name ) ) return null;
		string flag = book;
		if ( !string.IsNullOrEmpty( fragment ) )
		{
			flag += "_" + fragment;
		}
		flag = ( flag + "_" + name ).ToUpper();

		return flag;
	}

	/// <summary>
	/// Any nonzero stored value reads as true; a missing manager or unusable name reads as false.
	/// </summary>
	public static bool GetFlag( string book, string fragment, string name )
	{
		if ( GameInventoryManager.Instance == null ) return false;
		string flag = GetFlagName( book, fragment, name );
		if ( flag == null ) return false;
		return GameInventoryManager.Instance.GetFlag( flag ) != 0;
	}

	/// <summary>
	/// Clearing raises no event; setting raises one on each call, even when the flag was already
	/// set.
	/// </summary>
	public static void SetFlag( string book, string fragment, string name, bool set = true )
	{
		if ( GameInventoryManager.Instance == null ) return;
		string flag = GetFlagName( book, fragment, name );
		if ( flag != null )
		{
			int value = set ? 1 : 0;
			// The stored value is written only when it differs.
			if ( GameInventoryManager.Instance.GetFlag( flag ) != value )
			{
				GameInventoryManager.Instance.SetFlag( flag, value );
			}

			if ( set )
			{
				SVGameNotifications.RaiseOnHallOfHeroesEvent( book, fragment, name );
			}
		}
	}

	public static bool GetFlag( ProtoStoryBookFragment fragment, string name )
	{
		return GetFlag( fragment.bookId, fragment.name, name );
	}

	public static void SetFlag( ProtoStoryBookFragment fragment, string name, bool set = true )
	{
		SetFlag( fragment.bookId, fragment.name, name, set );
	}

	/// <summary>
	/// Keyed by the uppercase item group name with no fragment part, so fragments whose required
	/// items share a group share the flag; with no group it reads false and SetGroupFlag does
	/// nothing.
	/// </summary>
	public static bool GetGroupFlag( ProtoStoryBookFragment fragment, string name )
	{
		string group = GetGroupName( fragment );
		return GetFlag( group, null, name );
	}

	public static void SetGroupFlag( ProtoStoryBookFragment fragment, string name, bool set = true )
	{
		string group = GetGroupName( fragment );
		SetFlag( group, null, name, set );
	}

	/// <summary>
	/// Null when the fragment has no required item, the item is unknown or its group name is empty.
	/// </summary>
	public static string GetGroupName( ProtoStoryBookFragment fragment )
	{
		if ( string.IsNullOrEmpty( fragment.requiredItem ) ) return null;

		ProtoInventoryItem item = SVSingletonBehaviour<ItemManager>.Instance.GetItem( fragment.requiredItem );
		if ( item == null || string.IsNullOrEmpty( item.groupName ) ) return null;

		return item.groupName.ToUpper();
	}

	/// <summary>
	/// False for an unknown book; a book with no fragments counts as complete.
	/// </summary>
	public static bool IsStoryComplete( string story )
	{
		ProtoStoryBook data = SVProtoDatabase.GetDataByTypeAndId<ProtoStoryBook>( story );
		if ( data == null ) return false;
		foreach ( ProtoStoryBookFragment fragment in data.fragments )
		{
			if ( !GetFlag( fragment, "PLACED" ) )
				return false;
		}
		return true;
	}

	/// <summary>
	/// The given fragment's own PLACED flag is ignored, so this is true when every other fragment
	/// of its book is placed.
	/// </summary>
	public static bool DoesFragmentCompleteStory( ProtoStoryBookFragment fragment )
	{
		ProtoStoryBook data = SVProtoDatabase.GetDataByTypeAndId<ProtoStoryBook>( fragment.bookId );
		if ( data == null ) return false;
		foreach ( ProtoStoryBookFragment frag in data.fragments )
		{
			if ( !GetFlag( frag, "PLACED" ) && frag != fragment )
				return false;
		}
		return true;
	}


	/// <summary>
	/// Lookup order is fragment record, then group, then book. Example: book "Tale", fragment "f1",
	/// group "GEMS" and id "TITLE" try "Tale_f1_TITLE", "GEMS_TITLE" and "TALE_TITLE", else an
	/// empty string.
	/// </summary>
	public static string GetText( ProtoStoryBookFragment fragment, string id )
	{
		string group = GetGroupName( fragment );
		string story = fragment.bookId.ToUpper();
		string localizedRecord = fragment.bookId + "_" + fragment.name;
		if ( ZLoc.Exists( "StoryBook", localizedRecord + "_" + id) )
		{
			return ZLoc.T( "StoryBook", localizedRecord + "_" + id );
		}
		if ( !string.IsNullOrEmpty( group ) && ZLoc.Exists( "StoryBook", group + "_" + id) )
		{
			return ZLoc.T( "StoryBook", group + "_" + id );
		}
		if ( ZLoc.Exists( "StoryBook", story + "_" + id ) )
		{
			return ZLoc.T( "StoryBook", story + "_" + id );
		}
		return string.Empty;
	}
	#endregion

	#region Static Functions

	/// <summary>
	/// A call made while a fade is running does nothing, and its action does not run.
	/// </summary>
	private static void Fade( Action action )
	{
		if ( !_bFading )
		{
			_bFading = true;

			GameHardwareManager hardware = SVGlobals.GetManager<GameHardwareManager>();
			if ( hardware != null )
			{
				hardware.DisableBackButton();
			}

			PassThroughEffect.Apply( GameObject.Find( "Main Camera" ) );
			MonoBehaviour effect;
			string fieldName;
			string colorFieldName;
			// Both branches choose an effect plus the names of the float and color fields the
			// tweens below animate by name.
			if ( UseDepthOfField )
			{
				DepthOfField fade = DepthOfField.Apply( UICamera.currentCamera );
				fade.RadialColor = new Color( 0, 0, 0, 1 );
				fade.BlurAmount = 0f;
				fade.RadialSizeA = 0f;
				fade.RadialSizeB = 2f;
				effect = fade;
				fieldName = "RadialSizeB";
				colorFieldName = "RadialColor";
			}
			else
			{
				ScreenFader fade = ScreenFader.Apply( UICamera.currentCamera );
				fade.Color = new Color( 0, 0, 0, 0 );
				effect = fade;
				fieldName = "Transparency";
				colorFieldName = "Color";
			}

			InputBlocker blocker = InputBlocker.Apply( UICamera.currentCamera );

			float distance = SVRtsCameraController.GetNonNormalizedDistance( 0.25f );
			SVRtsCameraController.FocusAtEntity( "Keep", distance, 2 );

			// Timeline: 0.5 s to cover the screen, the action, a 0.2 s hold, 0.5 s to uncover,
			// then 0.2 s to clear the tint, 1.4 s in all.
			var seq = new Holoville.HOTween.Sequence( new SequenceParms() );
			// The action runs while the screen is covered, after tooltips and toasters are
			// dismissed.
			seq.Append( HOTween.To( effect, 0.5f, new TweenParms().Prop( fieldName, 0f ).OnComplete( delegate ()
			{
				SVTooltip.DismissAllTooltips();
				SVToaster.DismissAllToasters();
				action();
			} ) ) );
			// The hold leaves the action's changes a moment to settle before the view is revealed.
			seq.AppendInterval( 0.2f );
			seq.Append( HOTween.To( effect, 0.5f, fieldName, 1f ) );
			// Only when this last step completes are the back button, _bFading and the input
			// blocker released.
			seq.Append( HOTween.To( effect, 0.2f, new TweenParms().Prop( colorFieldName, new Color( 0, 0, 0, 0 ) ).OnComplete( delegate ()
			{
				GameHardwareManager hw = SVGlobals.GetManager<GameHardwareManager>();
				if ( hw != null )
				{
					hw.EnableBackButton();
				}
				_bFading = false;
				blocker.Block = false;
			} ) ) );
			seq.Play();
		}
	}

	/// <summary>
	/// Too low a level or entities still loading show the locked panel instead, with its flag
	/// telling the two cases apart.
	/// </summary>
	public static void Open( string id = null )
	{
		if ( SVSingletonBehaviour<SVLevelManager>.Instance.Level < EligibilityLevel )
		{
			// User is not elgible for HOH quest yet
			HallOfHeroesLockedPanel popup = SVUIManager.Instance.OpenCustomDialog<HallOfHeroesLockedPanel>();
			popup.Setup( false );
			return;
		}

		if ( !SVEntityChunkManager.AllEntitiesLoaded )
		{
			//Due to not wanting to hold up the loading scene on every game launch, we need to defer the Hall of Heroes being allowed to open until post-load.
			HallOfHeroesLockedPanel popup = SVUIManager.Instance.OpenCustomDialog<HallOfHeroesLockedPanel>();
			popup.Setup(true);
			return;
		}

		// Inside the fade every open dialog is closed and the HUD dispersed before the hall dialog
		// opens at window id.
		Fade( delegate ()
		{
			IEnumerable<SVDialog> openDialogs = SVUIManager.Instance.GetOpenDialogs();
			foreach ( SVDialog dialog in openDialogs )
			{
				dialog.CloseDialog( false, true );
			}

			HUDTween.DisperseHudInstantly();
			SVGameNotifications.RaiseEnableGameBoard( false );

			HallOfHeroesDialog hall = SVSingletonBehaviour<DialogManager>.Instance.OpenCustomDialog<HallOfHeroesDialog>();
			if ( hall != null ) hall.GotoWindow( id );
		} );
	}

	/// <summary>
	/// Mirrors Open inside a fade: the game board and HUD come back, then the given dialog, if any,
	/// is closed.
	/// </summary>
	public static void Close( GameObject dialogToClose )
	{
		Fade( delegate ()
		{
			SVGameNotifications.RaiseEnableGameBoard( true );
			HUDTween.RaiseReset( HUDTweenType.disperse, null );

			SVDialog dialog = ( dialogToClose != null ) ? dialogToClose.GetComponent<SVDialog>() : null;
			if ( dialog != null )
			{
				dialog.CloseDialog( false, true );
			}
		} );
	}

	/// <summary>
	/// Depth-first search that checks the object itself first and returns the first match in child
	/// order.
	/// </summary>
	public static GameObject FindChild( GameObject go, string name )
	{
		if ( go == null ) return null;

		if ( go.transform.name == name ) return go;
		for ( int i = 0; i < go.transform.childCount; ++i )
		{
			Transform child = go.transform.GetChild( i );
			GameObject found = FindChild( child.gameObject, name );
			if ( found != null ) return found;
		}
		return null;
	}

	/// <summary>
	/// Only a SkinnedMeshRenderer on the object itself is searched; other renderers give null.
	/// </summary>
	public static Material FindMaterial( GameObject go, string name )
	{
		if ( go == null ) return null;

		Material[] materials = null;
		SkinnedMeshRenderer smr = go.GetComponent<SkinnedMeshRenderer>();
		if ( smr != null )
		{
			materials = smr.materials;
		}

		if ( materials != null )
		{
			foreach ( Material material in materials )
			{
				// Instanced materials read through materials carry this suffix, so it is stripped
				// before comparing.
				string matName = material.name.Replace( " (Instance)", string.Empty );
				if ( matName == name )
				{
					return material;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// For each book: clears its flags, resets its root quests, clears fragment and group flags and
	/// debits every held required and early access item, then clears the hall-wide tutorial flags.
	/// </summary>
	public static void Reset()
	{
		List<ProtoStoryBook> books = SVSingletonBehaviour<HallOfHeroesManager>.Instance.AllStories;
		foreach ( ProtoStoryBook book in books )
		{
			SetFlag( book.id, null, "COMPLETED", false );
			SetFlag( book.id, null, "REWARD_CLAIMED", false );
			SetFlag( book.id, null, "EARLY_ACCESS_ALERT", false );
			SetFlag( book.id, null, "NEW_WINDOW_ALERT", false );
			// Empty pieces, such as from "a,,b" or a trailing comma, are skipped below.
			String[] rootQuests = book.rootQuestsForReset.Split( ',' );
			foreach ( String rootQuestId in rootQuests )
			{
				if ( !String.IsNullOrEmpty( rootQuestId ) )
					SVSingletonBehaviour<SVQuestManager>.Instance.ResetQuest( rootQuestId, true, true );
			}

			// Group flags are cleared once per fragment, so fragments sharing a group clear the
			// same flags repeatedly.
			foreach ( ProtoStoryBookFragment fragment in book.fragments )
			{
				SetFlag( fragment, "PLACED", false );
				SetGroupFlag( fragment, "SEEN_STORY", false );
				SetGroupFlag( fragment, "SEEN_HINT", false );
				SetGroupFlag( fragment, "NEW_SHARD_ALERT", false );
				if ( !string.IsNullOrEmpty( fragment.requiredItem ) )
				{
					int count = GameInventoryManager.Instance.GetCount( GameInventoryManager.Currency, fragment.requiredItem );
					if ( count > 0 )
					{
						GameInventoryManager.Instance.Debit( fragment.requiredItem, count, "HUD_adjustment" );
					}
				}
			}
			if ( !string.IsNullOrEmpty( book.earlyAccessItem ) )
			{
				int count = GameInventoryManager.Instance.GetCount( GameInventoryManager.Currency, book.earlyAccessItem );
				if ( count > 0 )
				{
					GameInventoryManager.Instance.Debit( book.earlyAccessItem, count, "HUD_adjustment" );
				}
			}
		}
		GameInventoryManager.Instance.SetFlag( "SEEN_HOH_VIEW_TOOLTIP_TOASTER", 0 );
		GameInventoryManager.Instance.SetFlag( "SEEN_HOH_VIEW_STORY_TOASTER", 0 );
		GameInventoryManager.Instance.SetFlag( "SEEN_HOH_PLACE_SHARD_TOASTER", 0 );
		GameInventoryManager.Instance.SetFlag( "SEEN_HOH_FIND_ONE_MORE_TOASTER", 0 );
		GameInventoryManager.Instance.SetFlag( "SEEN_HOH_FIND_MORE_TOASTER", 0 );
		GameInventoryManager.Instance.SetFlag( "HOH_TapToOpen", 0 );
	}

	/// <summary>
	/// Adds one of each fragment's required item per call, so repeat calls, or fragments sharing an
	/// item, add more than one.
	/// </summary>
	public static void GrantAllFragments()
	{
		List<ProtoStoryBook> books = SVSingletonBehaviour<HallOfHeroesManager>.Instance.Stories;
		foreach ( ProtoStoryBook book in books )
		{
			foreach ( ProtoStoryBookFragment fragment in book.fragments )
			{
				if ( !String.IsNullOrEmpty( fragment.requiredItem ) )
					GameInventoryManager.Instance.Add( GameInventoryManager.Currency, fragment.requiredItem, 1, "HUD_adjustment", true );
			}
		}
	}

	public static void UnlockAllWindows( bool enabled )
	{
		_unlockAllWindows = enabled;
	}

	/// <summary>
	/// Starts from the material's current _ColorModulation and lerps linearly to target over time
	/// seconds; time zero or below applies the target on the first step without yielding.
	/// </summary>
	public static IEnumerator ColorModulate( MeshRenderer renderer, Color target, float time, System.Action oncomplete = null )
	{
		Color start = renderer.material.GetVector( "_ColorModulation" );
		for ( float t = 0; ; )
		{
			t += Time.deltaTime;
			// Example: time 0.25 at 60 fps reaches the target after about 15 frames, with the
			// final value set exactly since l is clamped to 1.
			float l = ( time > 0 ) ? ( t / time ) : 1; // normalize cos divide by 0
			if ( l > 1 ) l = 1;
			renderer.material.SetVector( "_ColorModulation",  Color.Lerp( start, target, l ) );
			if ( l >= 1 )
				break;

			yield return null;
		}

		if ( oncomplete != null )
			oncomplete();
	}

	/// <summary>
	/// With immediately set, the camera and book jump to their last frame and BookIsOpen is set at
	/// once; otherwise the camera animation plays and WaitForBookOpen sets it later.
	/// </summary>
	public void OpenBook(bool immediately = false)
	{
        Animation indexCameraAnimation = _stateCamera[(int)ViewState.Index].transform.parent.animation;

		string anim;
		float aspectRatio = (float)Screen.width / Screen.height;
        // Example: 1920x1080 (1.78) plays Open_pan_AR2, 960x640 (1.5) plays Open_pan_AR1 and
        // 1024x768 (1.33) plays Open_pan.
        if (aspectRatio >= 1.6f)
        {
            anim = "Open_pan_AR2";
        }
        else if (aspectRatio >= 1.35f)
        {
            anim = "Open_pan_AR1";
        }
        else
        {
            anim = "Open_pan";
        }

		indexCameraAnimation.Play( anim );
		// Setting normalizedTime and sampling poses the camera this frame; 1 jumps straight to the
		// end.
		indexCameraAnimation[ anim ].normalizedTime = ( immediately ) ? 1.0f : 0.0f;
		indexCameraAnimation.Sample();

		GameObject go = FindChild( gameObject, "Book_glow" );
		if ( go != null )
		{
			MeshRenderer renderer = go.GetComponent<MeshRenderer>();
			if ( renderer != null )
			{
				// Fades the glow to transparent white, at once when immediately is set.
				StartCoroutine( ColorModulate( renderer, new Color( 1, 1, 1, 0 ), ( immediately ) ? 0.0f : 0.25f ) );
			}
		}

		go = FindChild( gameObject, "Index_Book" );
		if ( go != null )
		{
			go.animation.Play( "Open" );
			GameObject btn = FindChild( go, "BookCollider" );
			if ( btn != null )
			{
				// Hiding the collider stops the book from being tapped open again.
				btn.SetActive( false );
			}

			// Dialog must be set here, since both branches call ShowIndex on it.
			if ( immediately )
			{
				BookIsOpen = true;
				go.animation[ "Open" ].normalizedTime = 1;
				go.animation.Sample();
				Dialog.ShowIndex( false );
			}
			else
			{
				Dialog.ShowIndex( true );
				if ( !string.IsNullOrEmpty( SoundOpenBook ) )
				{
					SVEngineNotifications.RaiseSound( SoundOpenBook, false );
				}

				// Waits on the camera's animation, not the book's own Open animation.
				StartCoroutine( WaitForBookOpen( indexCameraAnimation ) );
			}
		}
	}

	/// <summary>
	/// The stinger plays only when FanfareSoundId is set, then the fanfare coroutine drives the
	/// visuals.
	/// </summary>
	public void PlayFanfareAnimation( Light[] lights, GameObject[] effects, GameObject[] fragments, Action ondone )
	{
		if ( !string.IsNullOrEmpty( FanfareSoundId ) )
			SVSingletonBehaviour<SVSoundManager>.Instance.PlayStingerSoundEvent( FanfareSoundId, new ProtoSoundGroup[ 1 ], 1f, 2f, false, null );

		StartCoroutine( FanfareAnimation( lights, effects, fragments, ondone ) );
	}

	/// <summary>
	/// Each instance captures source values when constructed and a target; Lerp(0) restores the
	/// source and Lerp(1) applies the target.
	/// </summary>
	private class FanfareModulator
	{
		private List<Material> mat;
		private List<Color> src;
		private List<Color> dst;

		Light light;
		float srcI;
		float dstI;

		ParticleSystem particle;
		float srcP;
		float dstP;

		Animation animation;
		float srcA;
		float dstA;

		public FanfareModulator( GameObject go, Color color )
		{
			MeshRenderer mr = ( go != null ) ? go.GetComponent<MeshRenderer>() : null;
			if ( mr != null )
			{
				mat = new List<Material>();
				src = new List<Color>();
				dst = new List<Color>();

				foreach ( Material m in mr.materials )
				{
					if ( !m.HasProperty( "_ColorModulation" ) ) continue;
					mat.Add( m );
					src.Add( m.GetColor( "_ColorModulation" ) );
					dst.Add( color );
				}
			}
		}

		/// <summary>
		/// Material colors keep their RGB and move alpha to fade; particle and animation playback
		/// are mapped to 1 when playing and 0 when stopped.
		/// </summary>
		public FanfareModulator( GameObject go, float fade )
		{
			MeshRenderer mr = ( go != null ) ? go.GetComponent<MeshRenderer>() : null;
			if ( mr != null )
			{
				mat = new List<Material>();
				src = new List<Color>();
				dst = new List<Color>();

				foreach ( Material m in mr.materials )
				{
					if ( !m.HasProperty( "_ColorModulation" ) ) continue;
					Color color = m.GetColor( "_ColorModulation" );
					mat.Add( m );
					src.Add( color );
					dst.Add( new Color( color.r, color.g, color.b, fade ) );
				}
			}

			particle = ( go != null ) ? go.GetComponent<ParticleSystem>() : null;
			if ( particle != null )
			{
				// Recording playback as 1 or 0 lets Lerp treat it as a number and switch playback
				// on a threshold.
				srcP = ( particle.isPlaying ) ? 1.0f : 0.0f;
				dstP = fade;
			}

			animation = ( go != null ) ? go.animation : null;
			if ( animation != null )
			{
				srcA = ( animation.isPlaying ) ? 1.0f : 0.0f;
				dstA = fade;
			}
		}

		/// <summary>
		/// A null light leaves every field at its default, so Lerp skips it.
		/// </summary>
		public FanfareModulator( Light l, float intensity )
		{
			light = l;
			dstI = intensity;
			if ( light != null )
			{
				srcI = light.intensity;
			}
		}

		/// <summary>
		/// Materials and lights blend smoothly, while particles and animations only stop or start.
		/// </summary>
		public void Lerp( float t )
		{
			if ( mat != null )
			{
				for ( int i = 0; i < mat.Count; ++i )
				{
					mat[ i ].SetColor( "_ColorModulation", Color.Lerp( src[ i ], dst[ i ], t ) );
				}
			}

			if ( light != null )
			{
				light.intensity = Mathf.Lerp( srcI, dstI, t );
			}

			if ( particle != null )
			{
				float newP = Mathf.Lerp( srcP, dstP, t );
				// Playback stops as soon as the lerp leaves full and restarts once it is full again.
				if ( particle.isPlaying && newP < 1.0f )
				{
					particle.Stop();
				}
				else if ( !particle.isPlaying && newP >= 1.0f )
				{
					particle.Play();
				}
			}

			if ( animation != null )
			{
				float newA = Mathf.Lerp( srcA, dstA, t );
				if ( animation.isPlaying && newA < 1.0f )
				{
					animation.Stop();
				}
				else if ( !animation.isPlaying && newA >= 1.0f )
				{
					animation.Play();
				}
			}
		}
	}

	/// <summary>
	/// Every modulator runs forward over ffr seconds, holds, runs back and is finally set to its
	/// source state before ondone runs.
	/// </summary>
	private IEnumerator FanfareAnimation( Light[] lights, GameObject[] effects, GameObject[] fragments, Action ondone )
	{
		List<FanfareModulator> modulators = new List<FanfareModulator>();

		if ( Dialog != null )
		{
			Dialog.Fade( true );
		}

		// Effects and lights below go to 0, stopping playback and darkening the lights, while the
		// background and fragments move to the fanfare colors.
		modulators.Add( new FanfareModulator( Background, FanfareBackgroundColor ) );

		if ( effects != null )
		{
			foreach ( GameObject fx in effects )
			{
				modulators.Add( new FanfareModulator( fx, 0 ) );
			}
		}

		if ( lights != null )
		{
			foreach ( Light l in lights )
			{
				modulators.Add( new FanfareModulator( l, 0 ) );
			}
		}

		if ( fragments != null )
		{
			foreach ( GameObject f in fragments )
			{
				modulators.Add( new FanfareModulator( f, FanfareGlassColor ) );
			}
		}

		// A non-positive FanfareRate makes each pass last about one frame.
		float ffr = ( FanfareRate > 0 ) ? FanfareRate : Time.deltaTime;

		for ( float elapsed = 0; ; )
		{
			elapsed += Time.deltaTime;
			// Example: FanfareRate 0.5 at 60 fps gives about 30 frames per pass; the loop breaks
			// once t passes 1 without applying it.
			float t = elapsed / ffr;
			if ( t > 1 ) break;

			foreach ( FanfareModulator m in modulators )
			{
				m.Lerp( t );
			}
			yield return null;
		}

		// Negative delays are clamped so the wait is never negative.
		yield return new WaitForSeconds( Mathf.Max( 0.0f, FanfareDelay ) );

		for ( float elapsed = 0; ; )
		{
			elapsed += Time.deltaTime;
			float t = elapsed / ffr;
			if ( t > 1 ) break;

			foreach ( FanfareModulator m in modulators )
			{
				m.Lerp( 1 - t );
			}
			yield return null;
		}

		// The reverse pass may stop short of 0, so the source state is applied exactly, which
		// restarts the effects stopped at the start.
		foreach ( FanfareModulator m in modulators )
		{
			m.Lerp( 0 );
		}

		// While other dialogs are open the hall dialog stays faded.
		if ( Dialog != null && _overlayCount == 0 )
		{
			Dialog.Fade( false );
		}

		if ( ondone != null ) ondone();
	}

	/// <summary>
	/// Sets BookIsOpen and shows the index without animation once the camera animation stops
	/// playing.
	/// </summary>
	private IEnumerator WaitForBookOpen( Animation anim )
	{
		for ( ; ; )
		{
			// Yields before checking, so the animation started this frame is first polled on the
			// next frame.
			yield return null;
			if ( !anim.isPlaying ) break;
		}
		BookIsOpen = true;
		Dialog.ShowIndex( false );
	}

	#endregion
}

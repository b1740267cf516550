/*
 * Drives one reward cell in the collect dialog: it drops in along a bouncing arc, waits for a tap,
 * then flies to the top-left corner of the HUD camera view and hides itself. Setup looks up the
 * item, sets the icon and starts Disperse, whose tween sequence sets _collecting when the drop
 * ends. A tap runs CollectReward once, which starts the flight tween, a floating amount label and
 * the collected event. When the flight path finishes, OnReachHudReadout sets Collected and
 * deactivates the cell, and ReadyToCollect and Collected are what the dialog polls to change
 * state.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Wellezo.Zdk.ZLocalization;

public class HallOfHeroesCollectReward : MonoBehaviour
{
  public float MinDistance = 1.2f;
  public float MaxDistance = 1.5f;
  public Vector2 DispersalAmount = new Vector2(128f, 64f);
  public ProtoInventoryItem Item { get; private set; }
  /// <summary>
  /// The tween durations below are fractions of this value, in seconds as the tween library
  /// takes them.
  /// </summary>
  public float DispersalTime = 1f;
  public SVButtonCallDelegate Button;
  public SVButtonPlayAnimation PlayAnimButton;
  
  public UISprite Icon;
  public UILabel Name;
  public UnityEngine.ParticleSystem SparkleEffect;
  public GameObject FlyOffTextPrefab;
  
  private int _amount;
  private bool _collecting;
  private Vector3 _start;
  private Vector3 _end;
  /// <summary>
  /// Countdown in seconds: taps are refused while it is zero or more, and LateUpdate lowers it only
  /// while it is positive. Setup sets it to -1, so taps are accepted straight away.
  /// </summary>
  private float _timeToWaitToAllowCollect;
  /// <summary>
  /// Target scale for the fly-off label, set to 1.8 times the label's prefab scale.
  /// </summary>
  private Vector3 _localScale;
  
  public bool Collected { get; private set; }
  /// <summary>
  /// Becomes true as soon as the drop sequence ends, before any tap, and Collected keeps it true
  /// afterwards.
  /// </summary>
  public bool ReadyToCollect
  {
    get
    {
      return Collected || _collecting;
    }
  }
  
  #region Setup
  /// <summary>
  /// Does nothing when the icon or the sprite's atlas is missing, so the existing sprite stays in
  /// place.
  /// </summary>
  private void SetItemIcon(string spriteName)
  {
    if (Icon == null)
    {
      return;
    }

    // Get the correct atlas for this item
    UIAtlas itemAtlas = SVUIManager.Instance.GetAtlasForSpriteName(spriteName);
    if (itemAtlas != null)
    {
    // Swap sprites
    Icon.atlas = itemAtlas;
    Icon.spriteName = spriteName;
    Icon.MakePixelPerfect();
    }
  }
  
  /// <summary>
  /// Returns before storing anything if ItemManager or the item is missing; in that case no drop
  /// tween runs, _collecting never becomes true and no button delegate is set.
  /// </summary>
  public virtual void Setup(string itemName, int amount, Vector3 start, Vector3 end)
  {
    ItemManager im = SVSingletonBehaviour<ItemManager>.Instance;

    if (im == null)
    {
      return;
    }

    ProtoInventoryItem item = im.GetItem(itemName);
    if (item == null)
    {
      return;
    }
    
    Item = item;
    _amount = amount;
    _start = start;
    _end = end;
    
    SetItemIcon(item.icon);
    
    // turn off the label because we don't have the right multilingual text YET
    Name.gameObject.SetActive(false);
    
    // Disperse reads _start and _end, so both must be stored before it runs.
    Disperse();
    
    SparkleEffect.Play();
    
    SVDoober.RaiseDooberDropped(Item.id);

    _timeToWaitToAllowCollect = -1f;
    Button.OnActivateMethod = OnTapReward;
  }

  /// <summary>
  /// Clearing OnActivateMethod first means the collection runs only once, even if the button fires
  /// again.
  /// </summary>
  protected virtual void OnTapReward(SVButtonCallDelegate dispatchingComponent)
  {
    // Only allow clicking if we are not about to collect
    if (_timeToWaitToAllowCollect < 0)
    {
      Button.OnActivateMethod = null;
      CollectReward ();
    }
  }

  void LateUpdate()
  {
    float dt = Time.deltaTime;
    
    if(_timeToWaitToAllowCollect > 0)
    {
      _timeToWaitToAllowCollect -= dt;
    }
  }
  
  /// <summary>
  /// Called when the flight path tween ends; setting Collected here is what lets the dialog's
  /// COLLECT_REWARDS check pass.
  /// </summary>
  private void OnReachHudReadout()
  {
    Collected = true;
    gameObject.SetActive(false);
    SparkleEffect.Stop();
    
    SVDoober.RaiseDooberToHUDTweenComplete (Item.id);
  }
  #endregion // Setup
  
  #region Disperse
  /// <summary>
  /// Builds a two-hop arc from _start to _end. The first hop covers 70% of the horizontal distance
  /// and peaks 300 units above its midpoint. Y and X are separate tweens, so the rise and fall ease
  /// while X moves linearly.
  /// </summary>
  public void Disperse()
  {
    // fr1 = 0.7 of the time covers the first arc up to p2 and fr3 = 0.075 covers a squash. With
    // DispersalTime 1, the big arc takes 0.7 seconds and the bounce takes 0.3.
    float fr1 = 0.7f;
    // fr2 is 0.35, half the big arc; the scale grows over its first half and settles over its
    // second half.
    float fr2 = fr1 * 0.5f;
    float fr3 = (1f - fr1) * 0.25f;
    float sc1 = 1f;
    float sc2 = 1f;
    float scs = 0.2f;
    float heightMidpoint = 300f;
    // This is 300 × 0.3 = 90, so the second hop peaks lower than the first.
    float height1 = heightMidpoint * (1f - fr1);
    Vector3 p0 = _start;
    Vector3 p4 = _end;
    Vector3 p2 = Vector3.Lerp(p0, p4, fr1);
    Vector3 p1 = (p0 + p2) * 0.5f + new Vector3(0f, heightMidpoint, 0f);
    Vector3 p3 = (p2 + p4) * 0.5f + new Vector3(0f, height1, 0f);
    transform.localPosition = p0;
    Vector3 s = transform.localScale;
    // With sc1 and sc2 both 1, s1 and s2 equal s. If sc2 were raised to 1.2, s1 would become
    // (1.2x, y/1.44, z).
    Vector3 s1 = new Vector3(s.x * sc2, s.y / sc2 / sc2, s.z);
    Vector3 s2 = new Vector3(s.x / sc1, s.y * sc1, s.z);
    // s was captured before this line, so the cell starts at 20% size and the scale tweens bring
    // it back to the full size s.
    transform.localScale *= scs;
    
    var seq = new Sequence(new SequenceParms());
    // The four Y tweens run back to back for 0.35, 0.35, 0.15 and 0.15 of DispersalTime, rising to
    // p1, falling to p2, rising to p3 and falling to p4.
    seq.Append(HOTween.To(
      transform, DispersalTime * fr1 * 0.5f,
      new TweenParms().Prop("localPosition", new PlugVector3Y(p1.y, EaseType.EaseOutQuad))
      ));
    seq.Append(HOTween.To(
      transform, DispersalTime * fr1 * 0.5f,
      new TweenParms().Prop("localPosition", new PlugVector3Y(p2.y, EaseType.EaseInQuad))
      ));
    seq.Append(HOTween.To(
      transform, DispersalTime * (1f - fr1) * 0.5f,
      new TweenParms().Prop("localPosition", new PlugVector3Y(p3.y, EaseType.EaseOutQuad))
      ));
    seq.Append(HOTween.To(
      transform, DispersalTime * (1f - fr1) * 0.5f,
      new TweenParms().Prop("localPosition", new PlugVector3Y(p4.y, EaseType.EaseInQuad))
      ));
    // The X tweens run alongside the Y tweens and end at the same times, 0.7 and 1.0, so the cell
    // lands exactly on p2 and then p4.
    seq.Insert(0, HOTween.To(
      transform, DispersalTime * fr1,
      new TweenParms().Prop("localPosition", new PlugVector3X(p2.x))
      ));
    seq.Insert(DispersalTime * fr1, HOTween.To(
      transform, DispersalTime * (1f - fr1),
      new TweenParms().Prop("localPosition", new PlugVector3X(p4.x))
      ));
    
    // Appended after the Y tweens, so it fires at the full DispersalTime once the cell has landed;
    // setting _collecting here is what makes ReadyToCollect true.
    seq.AppendCallback(delegate()
    {
      GameObject prefab = SVParticleEffectManager.Instance.GetPrefab("Doober_Sparkle");
      if (prefab != null)
      {
        GameObject instance = UnityEngine.Object.Instantiate(prefab) as GameObject;
        Transform t = instance.transform;
        t.parent = transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
      }

      _collecting = true;
    }
    );
    
    // The scale tweens are placed at fixed times: grow from 0 to 0.35, settle from 0.35 to 0.7,
    // squash from 0.7 to 0.775.
    seq.Insert(0, HOTween.To(
      transform, DispersalTime * (fr1 - fr2),
      new TweenParms().Prop("localScale", s2).Ease(EaseType.EaseOutQuad)));
    seq.Insert(DispersalTime * (fr1 - fr2), HOTween.To(
      transform, DispersalTime * fr2,
      new TweenParms().Prop("localScale", s).Ease(EaseType.EaseInQuad)));
    seq.Insert(DispersalTime * fr1, HOTween.To(
      transform, DispersalTime * fr3,
      new TweenParms().Prop("localScale", s1).Ease(EaseType.EaseInCubic)));
    // This runs from 0.775 to 1 of DispersalTime, ending with the position tweens.
    seq.Insert(DispersalTime * (fr1 + fr3), HOTween.To(
      transform, DispersalTime * (1f - fr1 - fr3),
      new TweenParms().Prop("localScale", s).Ease(EaseType.EaseInQuad)));
    seq.Play();
  }
  #endregion // Disperse
  
  
  #region Fly off text
  private void SpawnFlyOffText()
  {
    // Parented to the cell's parent rather than the cell, so the label keeps animating after
    // OnReachHudReadout deactivates the cell.
    GameObject flyOffText = (GameObject)UnityEngine.Object.Instantiate(FlyOffTextPrefab, Vector3.zero, Quaternion.identity);
    flyOffText.transform.parent = transform.parent;
    flyOffText.transform.position = Icon.transform.position;
    flyOffText.transform.localScale = Vector3.one;
    
    
    UILabel label = flyOffText.GetComponentInChildren<UILabel>();
    if (label != null)
    {
      float height = 64f;
      float growRatio = 0.333f;
      float animTime = 1.5f;

      // Read before the label's scale is overwritten below, so the target is 1.8 times the prefab
      // scale and not the squashed start scale.
      _localScale = label.gameObject.transform.localScale * 1.8f;
      
      string txt;
      // XP uses a fixed "+N name" form; other items use a localized template filled with the count
      // and an item name key looked up with the amount.
      if (Item.id == "xp")
      {
        txt = "+" + _amount.ToString() + " " + ZLoc.T2("Item", "xp_name");
      }
      else
      {
        txt = ZLoc.T2("App", "doober_positive", "count", _amount, "thing", ZLoc.TK("Item", Item.id + "_name", string.Empty, _amount));
      }
      
      
      label.gameObject.transform.localScale = new Vector3(0.1f, 0.75f, 1f);
      label.alpha = 0f;
      label.text = txt;
      
      var seq = new Sequence(new SequenceParms());
      // With animTime 1.5 and growRatio 0.333, the label grows and fades in over about 0.5
      // seconds. It then rises to local y 64 while fading out over about 1.0 second, and is
      // destroyed when the fade-out ends.
      seq.Append(HOTween.To(
        label.gameObject.transform, animTime * growRatio,
        new TweenParms().Prop(
          "localScale", _localScale
          ).Ease(EaseType.EaseOutBack)
        ));
      seq.Insert(0f, HOTween.To(
        label, animTime * growRatio,
        new TweenParms().Prop(
          "alpha", 1f
          ).Ease(EaseType.EaseInQuad)
        ));
      seq.Append(HOTween.To(
        label.gameObject.transform, animTime * (1f - growRatio),
        new TweenParms().Prop(
          "localPosition", new Vector3(0f, height, 0f)
          ).Ease(EaseType.Linear)
          ));
      seq.Insert(animTime * growRatio, HOTween.To(
        label, animTime * (1f - growRatio),
        new TweenParms().Prop(
          "alpha", 0f
          ).Ease(EaseType.EaseInQuad).OnComplete(delegate()
            {
              UnityEngine.Object.Destroy(flyOffText);
            }
          )
        ));
      seq.Play();
    }
  }
  #endregion // Fly off text

  #region Collect
  private void CollectReward()
  {
    // Starts the flight sequence and, without waiting for it, plays the sound, spawns the fly-off
    // label and raises the collected event.
    Vector3 endScale = new Vector3(5f, 5f, 5f);
    Sequence s = new Sequence(new SequenceParms());
    
    Vector3 origin = transform.position;
    
    // Get the world space point across from the reward
    Vector3 titleBarPos = SVUIManager.Instance.HudCamera.ViewportToWorldPoint(
      new Vector3(0.0f, 1.0f, SVUIManager.Instance.HudCamera.nearClipPlane)
    );
    titleBarPos.z = origin.z;
    
    float tt = 0.5f;
    
    SVEngineNotifications.RaiseSound(
        "sndUIDooberCollect",
        true
    );
    
    // wp lies on the left edge at the cell's height, and zp lies at the top edge at the cell's x.
    // The path's first point is 30% of the way from wp to zp, and from there it heads to the
    // top-left corner.
    Vector3 wp = new Vector3(titleBarPos.x, origin.y, origin.z);
    Vector3 zp = new Vector3(origin.x, titleBarPos.y, origin.z);
    float ff = 0.3f;
    Vector3[] path =
    {
      Vector3.Lerp(wp, zp, ff),
      titleBarPos
    };
    path[1].z = origin.z;
    
    // Tweening localScale to its current value holds the cell still for 0.6 seconds before the
    // flight starts.
    s.Append(
      HOTween.To(
        transform, 0.6f,
        new TweenParms()
          .Prop("localScale", transform.localScale)
        ));
    
    // The flight runs from 0.6 to 1.1 seconds, and the grow to endScale follows from 1.1 to 1.4.
    s.Append(
      HOTween.To(
        transform, tt,
        new TweenParms()
          .Prop("position", new PlugVector3Path(path, PathType.Linear))
          .Ease(EaseType.Linear)
          .OnComplete(OnReachHudReadout)
        ));
    
    s.Append(
      HOTween.To(
        transform, 0.3f,
        new TweenParms()
          .Prop("localScale", endScale)
    ));
    
    // Insert uses an absolute time, so the icon fade runs from 0.5 to 0.8 seconds, starting during
    // the hold.
    s.Insert(
      tt,
      HOTween.To(
        Icon, 0.3f,
        new TweenParms()
          .Prop("alpha", 0)
    ));
    
    s.Play();
    
    SpawnFlyOffText();

    SVDoober.RaiseDooberCollected (Item.id);
  }
  #endregion // Collect
}

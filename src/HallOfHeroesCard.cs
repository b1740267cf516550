/*
 * Shows one story book as a card: it builds the story's fragment objects, groups them by group
 * name, stages the next collectable fragment for the player to tap, and drives highlights, hints,
 * tooltips and first-time toasters. Setup must run first, because it sets _story and rebuilds
 * _fragmentGroups, and the group checks, HighlightStories and the event handler all read them. A
 * placement runs from StageUnplacedFragments to StageFragment, then through the tap lambda's
 * tweens to OnCollectTweenComplete. That step either starts the reward flow or stages the next
 * fragment. The locked and early-access state set by UpdateLockedState gates taps, toasters,
 * lights and the curtain.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using UnityEngine;

using Wellezo.Core.Util;
using Wellezo.Zdk.ZLocalization;

using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class HallOfHeroesCard : MonoBehaviour
{
    /// <summary>
    /// Setup empties this parent and refills it with the base prefab and one object per fragment.
    /// FindFragment and UpdateLockedState search only under it, so it must be assigned before they
    /// run.
    /// </summary>
    public GameObject Components;
    /// <summary>
    /// Its children are named after story shapes. SetBorder activates the child whose name matches
    /// the shape, ignoring case, and deactivates all the others.
    /// </summary>
    public GameObject BorderShapes;
    /// <summary>
    /// Active exactly while the card is locked. RevealEarlyAccess fades a named child of it.
    /// </summary>
    public GameObject Curtain;
    /// <summary>
    /// Holds the staged fragment's wrapper. OnCollectTweenComplete stages another fragment only
    /// when this node has no children.
    /// </summary>
    public GameObject FragmentStagingNode;
    public GameObject FragmentStagingPrefab;

    public MeshRenderer StagingDimmer;

    public Animator TorchAnimator;

    /// <summary>
    /// Target width and height of a staged mesh. With bounds of 2 by 4 and both values at 5,
    /// StageFragment computes 5/2*0.25 = 0.625 and 5/4*0.25 = 0.3125, then keeps the smaller,
    /// 0.3125.
    /// </summary>
    public float FragmentStagingScalarW = 5;
    public float FragmentStagingScalarH = 5;
    /// <summary>
    /// StageFragment adds a Wobble only when both of these are above zero.
    /// </summary>
    public float WobbleSpeed = 1.0f;
    public float WobbleAmount = 0.1f;

    public string SoundStagingTap;
    public string SoundStagingHover;
    public string SoundFragmentPlaced;
    public string SoundEarlyAccess;

    /// <summary>
    /// Seconds before the collect dialog opens when a finish effect exists. ActivateEffect also
    /// holds its effect for this value minus one second, with a floor of zero.
    /// </summary>
    public float PopRewardsDelay;
    public GameObject EarlyAccessReveal;    

    private ProtoStoryBook _story;
    /// <summary>
    /// Keyed by group name. Each list holds that group's fragments in story order and is filled
    /// only by Setup.
    /// </summary>
    private SODictionary<List<ProtoStoryBookFragment>> _fragmentGroups;
    /// <summary>
    /// The "FinishFX" child of the base prefab, or null if the prefab has none. Its presence
    /// decides whether the reward dialog is delayed.
    /// </summary>
    private GameObject _finishFX;
    /// <summary>
    /// True for both the LOCKED and EARLY_ACCESS_AVAILABLE statuses.
    /// </summary>
    private bool _locked = false;
    private bool _earlyAccess = false;
    /// <summary>
    /// True while the fanfare plays. Fragment taps are ignored until its completion callback clears
    /// it.
    /// </summary>
    private bool _isCelebrating = false;

    public bool IsLocked      {        get {             return _locked;        }    }
    
    public HallOfHeroesDialog Dialog { get; set; }

    private void Awake()
    {
        SVGameNotifications.OnHallOfHeroesEvent += OnHallOfHeroesEvent;
        // Before any story is set, this shows the "Rectangle" border with an empty label.
        SetBorder(null);
    }
    
    private void OnDestroy()
    {
        SVGameNotifications.OnHallOfHeroesEvent -= OnHallOfHeroesEvent;
    }

    /// <summary>
    /// Rebuilds the card for a story: it resets the celebration flag and groups, refreshes locked
    /// state, empties staging, picks the border, then recreates every fragment. It shows each
    /// fragment according to its persisted PLACED flag and lights it only when unlocked.
    /// </summary>
    public void Setup(ProtoStoryBook story)
    {
        _story = story;
        _isCelebrating = false;
        _fragmentGroups = new SODictionary<List<ProtoStoryBookFragment>>();

        // Returning here leaves _story set but builds no fragments and leaves the groups empty.
        if (Components == null)
            return;

        // This runs before the old children are destroyed. The new fragments get their lights from
        // the call at the end of the loop.
        UpdateLockedState();
        StageFragment(null);
        SetBorder(_story);

        if(TorchAnimator != null)
        {
            // A slightly random speed keeps the torches on several cards from animating in step.
            TorchAnimator.speed = Random.Range(0.9f, 1.0f);
        }

        // The loop walks backwards so removing children does not shift the indices still to visit.
        for (int i = Components.transform.childCount - 1; i >= 0; i--)
            Destroy(Components.transform.GetChild(i).gameObject);

        GameObject baseFrag = AddFragment(Components, _story.basePrefab);
        _finishFX = HallOfHeroes.FindChild(baseFrag, "FinishFX");

        foreach (ProtoStoryBookFragment fragment in _story.fragments)
        {
            HallOfHeroesFragment newFragment = AddFragment(Components, fragment);
            if (newFragment == null)
            {
                Debug.LogError("Unable to create fragment: " + fragment.prefab);
                continue;
            }

            // Only Setup passes create as true, so group lists are built here. A fragment with no
            // group name is left ungrouped.
            List<ProtoStoryBookFragment> group = GetFragmentGroup(fragment, true);
            if (group != null)
                group.Add(fragment);

            newFragment.Show(HallOfHeroes.GetFlag(fragment, "PLACED"));
            newFragment.EnableLights(!_locked);
        }
    }

    /// <summary>
    /// Blanks the StoryLabel text on every border child and refits each label. It changes no
    /// border's visibility.
    /// </summary>
    private void Clear()
    {
        // Remove the label on all the borders
        if (BorderShapes != null)
        {
            for (int i = 0; i < BorderShapes.transform.childCount; i++)
            {
                Transform child = BorderShapes.transform.GetChild(i);
                GameObject label = HallOfHeroes.FindChild(child.gameObject, "StoryLabel");
                if (label != null)
                {
                    SVLabelFit labelFit = label.GetComponent<SVLabelFit>();
                    if (labelFit != null)
                    {
                        labelFit.label.text = string.Empty;
                        labelFit.refresh();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses the border child whose name matches the story's shape, or "Rectangle" for null, and
    /// returns it, or null when nothing matches. The title key is built from _story.id rather than
    /// the parameter, so _story must already be set. An id of "ab" gives the key "AB_TITLE" in the
    /// StoryBook table.
    /// </summary>
    private GameObject SetBorder(ProtoStoryBook story)
    {
        GameObject border = null;
        string shape = (story != null) ? story.shape : "Rectangle";
        if (BorderShapes != null)
        {
            for (int i = 0; i < BorderShapes.transform.childCount; i++)
            {
                Transform child = BorderShapes.transform.GetChild(i);
                if (string.Compare(child.name, shape, true) == 0)
                {
                    // Show the matching shape
                    border = child.gameObject;
                    child.gameObject.SetActive(true);

                    // Find the label
                    GameObject label = HallOfHeroes.FindChild(child.gameObject, "StoryLabel");
                    if (label != null)
                    {
                        SVLabelFit labelFit = label.GetComponent<SVLabelFit>();
                        if (labelFit != null)
                        {
                            if (story != null)
                            {
                                string text = _story.id.ToUpper() + "_TITLE";
                                string title = ZLoc.T("StoryBook", text);
                                labelFit.label.text = title;
                            }
                            else
                            {
                                labelFit.label.text = string.Empty;
                            }

                            labelFit.refresh();
                        }
                    }
                }
                else
                {
                    // Hide all the other shapes
                    child.gameObject.SetActive(false);
                }
            }
        }

        return border;
    }

    /// <summary>
    /// Loads the prefab by path and parents an instance under the given object with identity local
    /// position, rotation and scale, so any offset on the prefab root is replaced. Returns null for
    /// an empty path or a failed load.
    /// </summary>
    private GameObject AddFragment(GameObject parent, string path)
    {
        if (string.IsNullOrEmpty(path))
            return null;

        GameObject prefab = SVAssetManager.Load<GameObject>(path);
        if (prefab == null)
            return null;

        GameObject obj = Instantiate(prefab) as GameObject;
        obj.transform.parent = parent.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;

        return obj;
    }

    /// <summary>
    /// Wraps the path overload. An instance without a HallOfHeroesFragment component is destroyed
    /// and null is returned. Otherwise taps on the fragment go to OnFragmentTap, until
    /// StageFragment replaces that action.
    /// </summary>
    private HallOfHeroesFragment AddFragment(GameObject parent, ProtoStoryBookFragment fragment)
    {
        GameObject obj = AddFragment(parent, fragment.prefab);
        if (obj == null)
            return null;

        HallOfHeroesFragment newFragment = obj.GetComponent<HallOfHeroesFragment>();
        if (newFragment != null)
        {
            newFragment.Setup(fragment);
            newFragment.TapAction = new System.Action<HallOfHeroesFragment, Vector3>(OnFragmentTap);
        }
        else
        {
            Destroy(obj);
        }

        return newFragment;
    }

    /// <summary>
    /// Walks the fragments in story order and returns the first one that needs an item, is not
    /// placed, and whose item count is zero. This differs from FragmentReadyToPlace, which wants a
    /// count above zero. Returns null when there is none.
    /// </summary>
    public ProtoStoryBookFragment GetNextFragment()
    {
        foreach (ProtoStoryBookFragment fragment in _story.fragments)
        {
            if (string.IsNullOrEmpty(fragment.requiredItem))
                continue;

            if (HallOfHeroes.GetFlag(fragment, "PLACED"))
                continue;

            if (GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency, fragment.requiredItem) == 0)
                return fragment;
        }

        return null;
    }

    /// <summary>
    /// Returns the first fragment component on the root or its descendants, or null for a null
    /// root.
    /// </summary>
    private HallOfHeroesFragment GetFragment(GameObject root)
    {
        if (root != null)
        {
            HallOfHeroesFragment fragment = root.GetComponentInChildren<HallOfHeroesFragment>();
            return fragment;
        }

        return null;
    }

    private void ShowFragment(GameObject root, bool show)
    {
        HallOfHeroesFragment fragment = GetFragment(root);
        if (fragment != null)
            fragment.Show(show);
    }

    /// <summary>
    /// Reports true when no fragment component is found, so a missing fragment counts as shown.
    /// </summary>
    private bool IsFragmentShown(GameObject root)
    {
        HallOfHeroesFragment fragment = GetFragment(root);
        if (fragment != null)
            return fragment.IsShown();

        return true;
    }

    /// <summary>
    /// A tap can take three paths. If the card is unlocked and the fragment's group is complete,
    /// the story dialog opens. If it is unlocked otherwise, a tooltip shows the fragment's text and
    /// its first ruin's icon. If it is locked, the coming-soon description shows.
    /// </summary>
    private void OnFragmentTap(HallOfHeroesFragment fragment, Vector3 pos)
    {
        if (HasUnplacedFragments() || _isCelebrating || _earlyAccess)
            // If there are fragments that have not been collected and put into place,
            // don't allow the user to interact with any placements.
            return;

        // An ungrouped fragment never counts as complete, so a tap on it always takes the tooltip
        // path.
        if (!_locked && IsFragmentGroupComplete(fragment.ProtoFragment))
        {
            SVSingletonBehaviour<HallOfHeroesManager>.Instance.ShowStoryDialog(fragment.ProtoFragment);
        }
        else
        {
            string text = null;
            string icon = null;
            if (!_locked)
            {
                // Fetch the text and icon
                string[] ruins = fragment.ProtoFragment.RuinLocations;
                // Only the first ruin location is used. An empty array gives a tooltip without an
                // icon.
                string ruinid = (ruins.Length > 0) ? ruins[0] : null;
                ProtoRuin ruin = (!string.IsNullOrEmpty(ruinid)) ?  SVProtoDatabase.GetDataByTypeAndId<ProtoRuin>(ruinid) : null;

                text = HallOfHeroes.GetText(fragment.ProtoFragment, "TOOLTIP");
                icon = (ruin != null) ? ruin.icon : null;
            }
            else
            {
                text = ZLoc.T2("StoryBook", _story.id.ToUpper() + "_COMING_SOON_DESCRIPTION");
            }

            // The tooltip and the hint handling inside both need a Dialog and non-empty text.
            if (Dialog != null && !string.IsNullOrEmpty(text))
            {
                Dialog.ShowTooltip(text, pos, icon);

                if (!_locked && !HallOfHeroes.GetGroupFlag(fragment.ProtoFragment, "SEEN_HINT"))
                {
                    // Check if the user taps on a fragment group which has effects on the "next" fragment,
                    // then move the "Locate" effects to the now current fragment.
                    List<ProtoStoryBookFragment> group = GetFragmentGroup(fragment.ProtoFragment);
                    // The first time a hint is seen, if any piece of the tapped group carries the
                    // GroupNext effect, the group is flagged as hinted and the highlights are
                    // recomputed, so the hint moves to the next group; a fragment of no group has
                    // none to look through. FindFragment may return null here, and this loop does
                    // not check it.
                    foreach (ProtoStoryBookFragment frag in group ?? new List<ProtoStoryBookFragment>())
                    {
                        HallOfHeroesFragment hohfrag = FindFragment(frag.prefab);
                        if (hohfrag.IsEffectShown("GroupNext"))
                        {
                            HallOfHeroes.SetGroupFlag(fragment.ProtoFragment, "SEEN_HINT", true);
                            HighlightStories();
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the object holding the fragment's mesh filter. The staging tap flies the staged copy
    /// toward this object.
    /// </summary>
    public GameObject FindMeshNode(string id)
    {
        HallOfHeroesFragment fragment = FindFragment(id);
        if (fragment != null)
        {
            MeshFilter filter = fragment.GetMeshFilter();
            if (filter != null)
                return filter.gameObject;
        }

        return null;
    }

    // You must check for null
    public HallOfHeroesFragment FindFragment(string id)
    {
        // Each call searches every descendant of Components and matches by prefab path. When
        // fragments share a path, the first one found is returned.
        HallOfHeroesFragment[] children = Components.GetComponentsInChildren<HallOfHeroesFragment>();
        foreach (HallOfHeroesFragment fragment in children)
        {
            if (fragment.ProtoFragment != null && fragment.ProtoFragment.prefab == id)
                return fragment;
        }

        return null;
    }

    /// <summary>
    /// A fragment is ready when it is not placed, its required item, if any, has a count above
    /// zero, and its required expression evaluates to true, which is the default. A fragment with
    /// no required item and a true expression is ready as soon as it is unplaced.
    /// </summary>
    private bool FragmentReadyToPlace(ProtoStoryBook story, ProtoStoryBookFragment fragment)
    {
        if (HallOfHeroes.GetFlag(fragment, "PLACED"))
            return false;

        bool evaluated = true;

        if (!string.IsNullOrEmpty(fragment.requiredItem))
        {
            if (GameInventoryManager.Instance.GetCount(GameInventoryManager.Currency,
                    fragment.requiredItem) <= 0)
            {
                evaluated = false;
            }
        }

        if (!fragment.requiredExpression.EvaluateOrDefault(true))
        {
            evaluated = false;
        }

        return evaluated;
    }

    // Determine if the current story still has unplaced fragments. If this is the
    // case, we will disable tapping on a card until all fragments are first placed.
    public bool HasUnplacedFragments()
    {
        if (_story == null)
            return false;

        // A locked card reports nothing to place, so it never blocks taps or hints.
        if (IsLocked)
            return false;

        foreach (ProtoStoryBookFragment fragment in _story.fragments)
        {
            if (FragmentReadyToPlace(_story, fragment))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Stages only the first ready fragment in story order, dismissing open tooltips first. Later
    /// ready fragments are staged one at a time from OnCollectTweenComplete.
    /// </summary>
    public void StageUnplacedFragments()
    {
        if (_story == null)
            return;

        if (IsLocked)
            return;

        // Find the first fragment we haven't placed yet
        foreach (ProtoStoryBookFragment fragment in _story.fragments)
        {
            if (!FragmentReadyToPlace(_story, fragment))
                continue;

            SVTooltip.DismissAllTooltips();

            StageFragment(fragment);
            return;
        }
    }

    /// <summary>
    /// Turning the object off and on again restarts its effect. With a mesh filter, the tweens move
    /// localScale to its current value only to fill time. The sequence fades alpha in over 1s,
    /// holds for PopRewardsDelay minus 1s, then fades out over 1s. With a delay of 3, that makes
    /// 1s, 2s and 1s.
    /// </summary>
    private void ActivateEffect(GameObject go)
    {
        if (go.activeSelf)
            go.SetActive(false);

        go.SetActive(true);

        MeshFilter meshfilter = go.GetComponent<MeshFilter>();
        if (meshfilter != null)
        {
            Sequence sequence = new Sequence();

            // Both update lambdas capture this one local color and overwrite only its alpha.
            Color primary = meshfilter.renderer.material.GetColor("_ColorModulation");
            sequence.Append(HOTween.To(go.transform, 1.0f, new TweenParms()
                .Prop("localScale", go.transform.localScale)
                .OnUpdate((TweenEvent te) => {
                    primary.a = te.tween.elapsed / te.tween.duration;
                    meshfilter.renderer.material.SetColor("_ColorModulation", primary);
                })
                .Ease(EaseType.Linear)));

            sequence.Append(HOTween.To(go.transform, Mathf.Max(PopRewardsDelay - 1.0f, 0), new TweenParms()
                .Prop("localScale", go.transform.localScale)
                .Ease(EaseType.Linear)));

            sequence.Append(HOTween.To(go.transform, 1.0f, new TweenParms()
                .Prop("localScale", go.transform.localScale)
                .OnUpdate((TweenEvent te) => {
                    primary.a = 1 - te.tween.elapsed / te.tween.duration;
                    meshfilter.renderer.material.SetColor("_ColorModulation", primary);
                })
                .Ease(EaseType.Linear)));

            sequence.Play();
        }
    }

    /// <summary>
    /// Runs in two passes. The first treats each group's first fragment as its marker: a complete,
    /// unlocked group whose story has not been seen gets finish effects and blocks hints. The
    /// second walks the fragments in story order and gives next-group effects to the first one
    /// whose group is incomplete, unstarted and not yet hinted. Once a started or hinted group is
    /// reached, later fragments get no hint.
    /// </summary>
    public void HighlightStories()
    {
        bool canHint = true;

        // Tag completed stories
        foreach (List<ProtoStoryBookFragment> fragments in _fragmentGroups.Values)
        {
            // Every list has at least one entry, because Setup adds a fragment right after
            // creating its group.
            ProtoStoryBookFragment fragment = fragments[0];

            HallOfHeroesFragment obj = FindFragment(fragment.prefab);
            if (!_locked && IsFragmentGroupComplete(fragment) && !HallOfHeroes.GetGroupFlag(fragment, "SEEN_STORY"))
            {
                if (obj != null)
                    obj.ShowEffects(new string[] { "TracerFinish", "GroupFinish" });

                canHint = false;
                ShowFtueToaster("HOH_VIEW_STORY_TOASTER");
            }
            else
            {
                if (obj != null)
                    obj.HideEffects(new string[] { "TracerFinish", "GroupFinish" });
            }
        }

        // Hints are also withheld while locked or while a fragment is waiting to be placed.
        canHint = canHint && !_locked && !HasUnplacedFragments();
        foreach (ProtoStoryBookFragment fragment in _story.fragments)
        {
            bool highlighted = canHint;
            
            // If this fragment group is complete, it's not a candidate for order highlighting.
            if (highlighted && IsFragmentGroupComplete(fragment))
                highlighted = false;
            
            // If this fragment group has already been started, don't show the hint toast
            if (highlighted && IsFragmentGroupStarted(fragment))
            {
                highlighted = false;
                canHint = false;
            }

            // If this fragment group's hint has already been shown before, do not show it again.
            if (highlighted && HallOfHeroes.GetGroupFlag(fragment, "SEEN_HINT"))
            {
                highlighted = false;
                canHint = false;
            }

            HallOfHeroesFragment obj = FindFragment(fragment.prefab);
            if (highlighted)
            {
                if (obj != null)
                    obj.ShowEffects(new string[] { "GroupNext", "TracerNext" });

                // Clearing canHint here keeps the hint on this single fragment. The rest of its
                // group and all later fragments lose their next-group effects.
                canHint = false;
                ShowFtueToaster("HOH_VIEW_TOOLTIP_TOASTER");
            }
            else
            {
                if (obj != null)
                    obj.HideEffects(new string[] { "GroupNext", "TracerNext" });
            }
        }
    }

    /// <summary>
    /// Empties the staging node, and with a null fragment stops there. Otherwise it builds a
    /// wrapper, adds an optional wobble and a copy of the fragment, scales and centres the copy,
    /// fades in the dimmer, and installs a tap that flies the copy into its slot.
    /// </summary>
    private void StageFragment(ProtoStoryBookFragment fragment)
    {
        if (FragmentStagingNode == null)
            return;

        // Clear any existing staging
        for (int i = FragmentStagingNode.transform.childCount - 1; i >= 0; i--)
            Destroy(FragmentStagingNode.transform.GetChild(i).gameObject);

        // If null is passed in, empty the staging node. Otherwise, lets stage the next fragment!
        if (fragment == null)
            return;

        GameObject stagingNode = Instantiate(FragmentStagingPrefab) as GameObject;
        stagingNode.transform.parent = FragmentStagingNode.transform;
        stagingNode.transform.localPosition = Vector3.zero;
        stagingNode.transform.localRotation = Quaternion.identity;
        stagingNode.transform.localScale = Vector3.one;

        if (WobbleSpeed > 0 && WobbleAmount > 0)
        {
            Wobble wobble = stagingNode.AddComponent<Wobble>();
            wobble.Speed = WobbleSpeed;
            wobble.Amount = WobbleAmount;
        }

        HallOfHeroesFragment frag = AddFragment(stagingNode, fragment);
        if (frag == null)
            return;

        ShowFtueToaster("HOH_PLACE_SHARD_TOASTER");

        // Turn off the lights on the last placement and scale & center it down
        frag.EnableLights(false);

        // This provisional scale is set before the renderer's bounds are read, and the scalars
        // below multiply by 0.25 again to match it.
        frag.transform.localScale = new Vector3(0.25f, 0.25f, 1);
        MeshFilter filter = frag.GetMeshFilter();
        if (filter != null)
        {
            Bounds bounds = filter.renderer.bounds;

            float scalarW = ((bounds.size.x > 0) ? FragmentStagingScalarW / bounds.size.x : 1) * 0.25f;
            float scalarH = ((bounds.size.y > 0) ? FragmentStagingScalarH / bounds.size.y : 1) * 0.25f;
            float scalar = Mathf.Min(scalarW, scalarH);

            frag.transform.localScale = new Vector3(scalar, scalar, scalar);
            
            GameObject centeringNode = HallOfHeroes.FindChild(frag.gameObject, "CenteringNode");
            if (centeringNode != null)
            {
                // The offset between CenteringNode and the mesh is read before the mesh is moved
                // to zero. It is then scaled and subtracted from the fragment's position.
                Vector3 center = centeringNode.transform.localPosition - filter.transform.localPosition;
                frag.transform.localPosition -= new Vector3(center.x * scalar, center.y * scalar, center.z * scalar);
            }

            HallOfHeroesFragment fragComponent = frag.GetComponent<HallOfHeroesFragment>();
            // Keeps the mesh's original offset, since the next step zeroes it.
            if (fragComponent != null)
                fragComponent.FxOffset = filter.transform.localPosition;

            filter.transform.localPosition = Vector3.zero;

            // Set all the materials' shader "_AlphaFromTexture" to 0
            foreach (Material m in filter.renderer.materials)
                            m.SetFloat("_AlphaFromTexture", 0.0f);

            if (!string.IsNullOrEmpty(SoundStagingHover))
                SVEngineNotifications.RaiseSound(SoundStagingHover);

            // The tap lambda captures this color and fades its alpha from 1 to 0 during the pop.
            // It deactivates the dimmer once the alpha reaches zero.
            Color dimcolor = new Color(0, 0, 0, 1);
            if (StagingDimmer != null)
            {
                dimcolor = (Color)StagingDimmer.material.GetVector("_ColorModulation");
                dimcolor.a = 0.0f;
                StagingDimmer.material.SetVector("_ColorModulation", dimcolor);
                StagingDimmer.gameObject.SetActive(true);

                dimcolor.a = 1;
                StartCoroutine(HallOfHeroes.ColorModulate(StagingDimmer, dimcolor, 0.25f));
            }

            // Add the TapAction.
            frag.TapAction = (tapped, pos) =>
            {
                GameObject target = FindMeshNode(tapped.ProtoFragment.prefab);
                if (target == null)
                    return;

                SVTooltip.DismissAllTooltips();
                SVToaster.DismissAllToasters();

                // Can't tap again
                frag.TapAction = null;

                if (!string.IsNullOrEmpty(SoundStagingTap))
                    SVEngineNotifications.RaiseSound(SoundStagingTap);

                // OnCollectTweenComplete runs only after both tweens finish, about one second in
                // all.
                Sequence sequence = new Sequence(new SequenceParms().OnComplete(() => {
                    OnCollectTweenComplete(tapped.ProtoFragment.prefab);
                }));

                Vector3[] pathNodes = new Vector3[3];
                
                // Start
                pathNodes[0] = frag.transform.position;

                // Target
                pathNodes[2] = target.transform.position;

                // Waypoint
                pathNodes[1] = Vector3.Lerp(pathNodes[0], pathNodes[2], 0.5f);
                Vector3 dir = pathNodes[2] - pathNodes[0];
                dir.Normalize();
                // The vector (-y, x) turns the direction 90 degrees in the XY plane. A direction
                // of (1,0,0) puts the waypoint 20 units above the midpoint, which bends the path.
                pathNodes[1] += new Vector3(-dir.y * 20, dir.x * 20, 0);

                // Pop
                TweenParms parms = new TweenParms();
                // Over 0.5s the copy springs to 1.2 times its scale while the dimmer fades out.
                parms.Prop("localScale", frag.transform.localScale * 1.2f)
                     .Ease(EaseType.EaseOutElastic);
                parms.OnUpdate((TweenEvent te) => {
                    dimcolor.a = 1.0f - te.tween.elapsed / te.tween.duration;
                    if (StagingDimmer != null)
                    {
                        if (dimcolor.a <= 0)
                            StagingDimmer.gameObject.SetActive(false);
                        else
                            StagingDimmer.material.SetVector("_ColorModulation", dimcolor);
                    }
                });

                sequence.Append(HOTween.To(frag.transform, 0.5f, parms));

                // Fly
                parms = new TweenParms();
                // Over another 0.5s the copy follows the curved path, scales to 1 and fades its
                // materials in.
                parms.Prop("position", new PlugVector3Path(pathNodes, PathType.Curved))
                     .Ease(EaseType.Linear);
                     parms.Prop("localScale", new Vector3(1, 1, 1))
                     .Ease(EaseType.Linear);
                parms.OnUpdate((TweenEvent te) => {
                    float alpha = te.tween.elapsed / te.tween.duration;
                    foreach (Material m in filter.renderer.materials)
                        m.SetFloat("_AlphaFromTexture", alpha);
                });

                sequence.Append(HOTween.To(frag.transform, 0.5f, parms));

                sequence.Play();
            };
        }

        // These effects are shown even when the fragment has no mesh filter.
        frag.ShowEffects(new string[] { "StagingGlow", "StagingEffect" });        
    }

    // Called after the staging->mesh tween of the placed fragment has finished.
    private void OnCollectTweenComplete(string id)
    {
        if (FragmentStagingNode != null)
        {
            // Clear out the staging node. Each child is detached first, as Destroy takes effect
            // only at the end of the frame.
            for (int i = FragmentStagingNode.transform.childCount - 1; i >= 0; i--)
            {
                Transform staged = FragmentStagingNode.transform.GetChild(i);
                staged.parent = null;
                Destroy(staged.gameObject);
            }
        }

        // Turn on the fragment effects and sound
        HallOfHeroesFragment fragment = FindFragment(id);
        if (fragment != null)
        {
            fragment.Show(true);
            fragment.HideEffects(null);

            if (!string.IsNullOrEmpty(SoundFragmentPlaced))
                SVEngineNotifications.RaiseSound(SoundFragmentPlaced);

            fragment.ShowEffects(new string[] { "Sparkle" });

            // Check if the story is completing
            bool storyComplete = HallOfHeroes.DoesFragmentCompleteStory(fragment.ProtoFragment);
            if (storyComplete)
            {
                if (_finishFX != null)
                {
                    StartFinishFX();
                    // With a finish effect, the fanfare starts now and the reward dialog opens
                    // after PopRewardsDelay. Without one, the dialog opens on the next frame.
                    StartCoroutine(DelayedPopRewards(PopRewardsDelay, fragment));
                }
                else
                {
                    StartCoroutine(DelayedPopRewards(0, fragment));
                }

                // Nothing is staged after it: until then it is unplaced, and would be staged again.
                return;
            }
			else
			{
				HallOfHeroes.SetFlag(fragment.ProtoFragment, "PLACED", true);
			}
        }

        // The next fragment is staged only when the staging node is empty; the children cleared
        // above are no longer counted.
        if (FragmentStagingNode != null && FragmentStagingNode.transform.childCount == 0)
            StageUnplacedFragments();
    }

    /// <summary>
    /// Restarts each child effect under FinishFX, then gathers the effects and mesh objects of
    /// every fragment found on the card. It plays the fanfare with all of the card's lights. Dialog
    /// must be set, and taps stay blocked until the fanfare's callback runs.
    /// </summary>
    private void StartFinishFX()
    {
        if (_finishFX == null)
            return;

        for (int i = 0; i < _finishFX.transform.childCount; i++)
        {
            Transform child = _finishFX.transform.GetChild(i);

            ActivateEffect(child.gameObject);
        }
        
        // Get all the novel effects to play
        List<GameObject> effects = new List<GameObject>();
        List<GameObject> meshes = new List<GameObject>();
        foreach (ProtoStoryBookFragment frag in _story.fragments)
        {
            HallOfHeroesFragment fragnode = FindFragment(frag.prefab);

            if (fragnode != null)
            {
                var nodes = fragnode.GetEffects();
                effects.AddRange(nodes);
                meshes.Add(fragnode.GetMeshFilter().gameObject);
            }
        }

        Light[] lights = gameObject.GetComponentsInChildren<Light>();

        _isCelebrating = true;
        Dialog.Hall.PlayFanfareAnimation(lights, effects.ToArray(), meshes.ToArray(), () =>
        {
            _isCelebrating = false;
        });
    }

    /// <summary>
    /// Ignores events until Setup has set a story. COMPLETED only refreshes the locked state. For
    /// other reasons, when the story id is not a key in _fragmentGroups, the event must name a
    /// fragment present on this card or it is dropped. Reasons other than PLACED and SEEN_STORY
    /// change nothing further.
    /// </summary>
    private void OnHallOfHeroesEvent(string storyid, string fragmentid, string reason)
    {
        if (_story == null)
            return;
    
        // Any completed event means the view needs to update.
        switch (reason)
        {
            case "COMPLETED":
                UpdateLockedState();
                return;
        }

        // Each event below should be for one fragment. Check it.
        List<ProtoStoryBookFragment> group = null;
        ProtoStoryBookFragment fragment = null;
        HallOfHeroesFragment obj = null;
        if (!_fragmentGroups.TryGetValue(storyid, out group))
        {
            fragment = HallOfHeroes.GetFragment(storyid, fragmentid);
            if (fragment == null)
                return;

            obj = FindFragment(fragment.prefab);
            if (obj == null)
                return;
        }
        
        switch (reason)
        {
            case "PLACED":
            HighlightStories();
            // The one-more toaster appears when exactly one fragment of the group is still
            // unplaced.
            if (FragmentsRemaining(fragment) == 1)
                ShowFtueToaster("HOH_FIND_ONE_MORE_TOASTER");
            break;
            
            case "SEEN_STORY":
            HighlightStories();
            if (!HallOfHeroes.IsStoryComplete(_story.id))
                ShowFtueToaster("HOH_FIND_MORE_TOASTER");
            break;
        }
    }

    /// <summary>
    /// Looks up a fragment's group by its group name. It returns null for an ungrouped fragment,
    /// and for an unknown name unless create is true.
    /// </summary>
    private List<ProtoStoryBookFragment> GetFragmentGroup(ProtoStoryBookFragment fragment, bool create = false)
    {
        string groupname = HallOfHeroes.GetGroupName(fragment);
        if (string.IsNullOrEmpty(groupname))
            return null; // No group found

        List<ProtoStoryBookFragment> group;
        if (!_fragmentGroups.TryGetValue(groupname, out group))
        {
            if (!create)
                return null;

            group = new List<ProtoStoryBookFragment>();
            _fragmentGroups[groupname] = group;
        }

        return group;
    }

    /// <summary>
    /// A group counts as started when any of its fragments is placed. Ungrouped fragments give
    /// false.
    /// </summary>
    private bool IsFragmentGroupStarted(ProtoStoryBookFragment fragment)
    {
        List<ProtoStoryBookFragment> group = GetFragmentGroup(fragment);
        if (group == null)
            return false;

        foreach (ProtoStoryBookFragment frag in group)
        {
            if (HallOfHeroes.GetFlag(frag, "PLACED"))
                return true;
        }

        return false;
    }

    /// <summary>
    /// A group counts as complete only when all of its fragments are placed. Ungrouped fragments
    /// give false.
    /// </summary>
    private bool IsFragmentGroupComplete(ProtoStoryBookFragment fragment)
    {
        List<ProtoStoryBookFragment> group = GetFragmentGroup(fragment);
        if (group == null)
            return false;

        foreach (ProtoStoryBookFragment frag in group)
        {
            if (!HallOfHeroes.GetFlag(frag, "PLACED"))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Counts the group's unplaced fragments. A group of 3 with 2 placed gives 1, and an ungrouped
    /// fragment gives 0.
    /// </summary>
    private int FragmentsRemaining(ProtoStoryBookFragment fragment)
    {
        List<ProtoStoryBookFragment> group = GetFragmentGroup(fragment);
        if (group == null)
            return 0;

        int count = 0;
        foreach (ProtoStoryBookFragment frag in group)
        {
            if (!HallOfHeroes.GetFlag(frag, "PLACED"))
                ++count;
        }

        return count;
    }

    /// <summary>
    /// When a drag starts, every fragment's effects are hidden. Nothing here restores them when the
    /// drag ends.
    /// </summary>
    public void OnDrag(bool dragging)
    {
        if (_story == null)
            return;

        if (dragging)
        {
            foreach (ProtoStoryBookFragment frag in _story.fragments)
            {
                HallOfHeroesFragment obj = FindFragment(frag.prefab);
                if(obj != null)
                    obj.HideEffects(null);
            }
        }
    }

    /// <summary>
    /// Invokes the first staged fragment's tap action with a zero position. Once the fly has begun
    /// the action is null, so extra taps do nothing.
    /// </summary>
    public void OnTapAnywhere()
    {
        // Reveal the staged fragment
        if (FragmentStagingNode == null)
            return;

        HallOfHeroesFragment[] stagings = FragmentStagingNode.GetComponentsInChildren<HallOfHeroesFragment>();
        if (stagings.Length > 0 && stagings[0].TapAction != null)
            stagings[0].TapAction(stagings[0], Vector3.zero);
    }

    /// <summary>
    /// Shows the reveal object, plays the stinger, then fades the curtain to transparent over 2
    /// seconds. After the fade it refreshes the locked state and restores the curtain's opacity. If
    /// the curtain has no renderer, the state is refreshed at once.
    /// </summary>
    public void RevealEarlyAccess()
    {
        EarlyAccessReveal.SetActive(true);

        if (!string.IsNullOrEmpty(SoundEarlyAccess))
            SVSingletonBehaviour<SVSoundManager>.Instance.PlayStingerSoundEvent(SoundEarlyAccess, new ProtoSoundGroup[1], 1.0f, 2.0f);

        // Fade out curtain
        GameObject curtain = HallOfHeroes.FindChild(Curtain, "HallOfHeroes_WindowCurtain");
        MeshRenderer renderer = (curtain != null) ? curtain.GetComponent<MeshRenderer>() : null;
        if (renderer != null)
        {
            // hide curtain; show reward; turn on lights
            StartCoroutine(HallOfHeroes.ColorModulate(renderer,
                new Color(1, 1, 1, 0), 2.0f, () => {
                    UpdateLockedState();
                    renderer.material.SetVector("_ColorModulation", new Color(1, 1, 1, 1));
            }));
        }
        else
        {
            UpdateLockedState();
        }
    }

    /// <summary>
    /// Maps the manager's status to the two flags. Early access counts as locked but also blocks
    /// fragment taps. It needs _story, Curtain and Components to be set, then shows or hides the
    /// curtain and switches every fragment's lights.
    /// </summary>
    public void UpdateLockedState()
    {
        HallOfHeroesManager.StoryStatus status = SVSingletonBehaviour<HallOfHeroesManager>.Instance.GetStoryStatus(_story);
        if (status == HallOfHeroesManager.StoryStatus.LOCKED)
        {
            _locked = true;
            _earlyAccess = false;
        }
        else if (status == HallOfHeroesManager.StoryStatus.EARLY_ACCESS_AVAILABLE)
        {
            _locked = true;
            _earlyAccess = true;
        }
        else
        {
            _locked = false;
            _earlyAccess = false;
        }

        Curtain.SetActive(_locked);

        // Turn on lights
        HallOfHeroesFragment[] frags = Components.GetComponentsInChildren<HallOfHeroesFragment>();
        foreach (HallOfHeroesFragment frag in frags)
            frag.EnableLights(!_locked);
    }

    /// <summary>
    /// Each entry is shown at most once, tracked by an inventory flag named "SEEN_" plus the entry.
    /// For example, "HOH_PLACE_SHARD_TOASTER" is tracked by the flag
    /// "SEEN_HOH_PLACE_SHARD_TOASTER". Locked cards neither show the toaster nor set its flag.
    /// Dialog must be set.
    /// </summary>
    private void ShowFtueToaster(string entry)
    {
        if (_locked)
            return;

        string name = "SEEN_" + entry;
        
        if (GameInventoryManager.Instance.GetFlag(name) != 0)
            return;

        // The flag is set before the toaster shows, so repeated calls in one pass show it only
        // once.
        GameInventoryManager.Instance.SetFlag(name, 1);

        string text = null;
        if (string.IsNullOrEmpty(text))
        {
            text = ZLoc.T("StoryBook", entry);
        }

        Dialog.ShowToaster(text);
    }

	/// <summary>
	/// Waits, then opens the collect dialog. The final fragment's PLACED flag, the book's COMPLETED
	/// flag and REWARD_CLAIMED are set only in the dialog's callback, in that order. If the dialog
	/// fails to open, none of them is set.
	/// </summary>
	IEnumerator DelayedPopRewards(float delay, HallOfHeroesFragment fragment)
	{
		yield return new WaitForSeconds(delay); 

        HallOfHeroesCollectDialog dialog = SVUIManager.Instance.OpenCustomDialog<HallOfHeroesCollectDialog>();
		if (dialog != null)
		{
			dialog.Setup(_story, () => {
				HallOfHeroes.SetFlag(fragment.ProtoFragment, "PLACED", true);
                HallOfHeroes.SetFlag(fragment.ProtoFragment.bookId, null, "COMPLETED", true);
				HallOfHeroes.SetFlag(_story.id, null, "REWARD_CLAIMED", true);
			});
		}
	}

	/// <summary>
	/// Waits for the delay, then asks the manager to open the story dialog for the fragment.
	/// </summary>
	IEnumerator DelayedShowStoryDialog(float delay, HallOfHeroesFragment fragment)
	{
		yield return new WaitForSeconds(delay);
		SVSingletonBehaviour<HallOfHeroesManager>.Instance.ShowStoryDialog(fragment.ProtoFragment);
	}
}

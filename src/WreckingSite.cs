/*
 * Runs a building's wrecking stages one after another and forwards taps to the current stage.
 * StartWrecking stores the list and calls OnStageComplete, which is also the callback given to
 * each stage. Each completion therefore activates the next stage, until none remain and the
 * building is finalized.
 */
using UnityEngine;
using System.Collections.Generic;

public class WreckingSite : SVTouchBehavior
{
    public WreckableBuilding building;

    private WreckingStage _activeStage;
    private int _nextStageIndex = 0;
    private List<WreckingStage> _stages = new List<WreckingStage>();

    public void StartWrecking(List<WreckingStage> stages)
    {
        _stages = stages;
        OnStageComplete();
    }

    private bool ActivateNextStage()
    {
        if(_stages.Count > _nextStageIndex)
        {
            _activeStage = _stages[_nextStageIndex];
            // The index moves past the stage before Activate, so a stage that completes inside
            // Activate starts the following one, not itself again.
            _nextStageIndex++;
            _activeStage.Activate(OnStageComplete);
            return true;
        }

        return false;
    }

    public void OnStageComplete()
    {
        // An empty stage list finalizes the building at once.
        if(!ActivateNextStage())
        {
            OnWreckingComplete();
        }
    }

    protected void OnWreckingComplete()
    {
        building.FinalizeWrecking();
    }

    public override bool OnTouch(SVGestureEvent gesture)
    {
        if(gesture is SVTapEvent)
        {
            _activeStage.OnInteract();
            return true;
        }

        return false;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}

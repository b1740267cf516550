/*
 * Base for one wrecking stage. Activate stores the completion callback, marks the stage active and
 * runs the subclass's OnActivate. Complete clears the flag and invokes that callback, so it must
 * follow Activate.
 */
using UnityEngine;

public abstract class WreckingStage : MonoBehaviour
{
    public bool IsActive
    {
        get
        {
            return _isActive;
        }
    }

    private bool _isActive = false;
    private System.Action _onCompleteCallback;

    public abstract void Setup(IProtoMultiStageBuilding data);

    public void Activate(System.Action completionCallback)
    {
        _onCompleteCallback = completionCallback;
        _isActive = true;
        OnActivate();
    }

    protected abstract void OnActivate();

    public abstract void OnInteract();

    public void Complete()
    {
        _isActive = false;
        _onCompleteCallback();
    }
}

using UnityEngine;

/// <summary>
/// Put this script on any mesh to have an action called with the tap location
/// when the mesh is tapped
/// </summary>
public class MeshTapper : MonoBehaviour
{
    public string    Id          { get; set; }
    public Vector3   TapLocation { get; set; }
    public System.Action<MeshTapper>  TapAction   { get; set; }


    public static void Create(GameObject obj, string id, System.Action<MeshTapper> tapaction)
    {
        MeshTapper tapper = obj.AddComponent<MeshTapper>();
        tapper.TapAction = tapaction;
        tapper.TapLocation = Vector3.zero;
        tapper.Id = id;
    }

    /// <summary>
    /// TapLocation is updated only when TapAction is set, so with no action it keeps the last tap
    /// or zero.
    /// </summary>
    private void OnTap(Vector3 pos)
    {
        if (TapAction != null)
        {
            TapLocation = pos;
            // Passes this component so the callback reads Id and TapLocation.
            TapAction(this);
        }
    }
}

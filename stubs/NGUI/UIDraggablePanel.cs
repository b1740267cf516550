// Stand-in for the NGUI toolkit's UIDraggablePanel: a scrolling panel; nothing is drawn, so it
// never leaves its first position.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
    public void ResetPosition()
    {
    }
}

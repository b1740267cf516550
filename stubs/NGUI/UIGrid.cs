// Stand-in for the NGUI toolkit's UIGrid: lays its children out in a grid; nothing is drawn, so
// there is nothing to lay out.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public void Reposition()
    {
    }
}

// Stand-in for the NGUI toolkit's base widget: a part of a screen. Nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha { get; set; } = 1f;

    public Color color { get; set; } = Color.white;
}

// Stand-in for the NGUI toolkit's UITexture: a widget that shows a texture through its material.
using UnityEngine;

public class UITexture : UIWidget
{
    public Material material;
}

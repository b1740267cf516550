// Stand-in for the NGUI toolkit's UIAtlas: an atlas of sprites; the art is not here.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}

// Stand-in for the NGUI toolkit's UIButton: a button that can be switched off.
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
}

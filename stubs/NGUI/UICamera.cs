// Stand-in for the NGUI toolkit's UICamera: the camera that sees the screens.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    // The camera of the screens: that of the first UICamera there is.
    public static Camera currentCamera
    {
        get
        {
            UICamera ui = (UICamera)Object.FindObjectOfType(typeof(UICamera));
            return ui == null ? null : ui.GetComponent<Camera>();
        }
    }
}

// Stand-in for the NGUI toolkit's UIForwardEvents: hands the events of its object on to target.
using UnityEngine;

public class UIForwardEvents : MonoBehaviour
{
    public GameObject target;
    public bool onPress;
    public bool onDrag;
    public bool onScroll;

    private void OnPress(bool pressed)
    {
        if (onPress && target != null)
            target.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
    }
}

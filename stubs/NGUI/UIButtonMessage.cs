// Stand-in for the NGUI toolkit's UIButtonMessage: a click on its object calls functionName on
// target, with the clicked object.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    private void OnClick()
    {
        if (target != null)
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

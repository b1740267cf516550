// Stand-in for the NGUI toolkit's UICheckbox: a box that is checked or not; a click toggles it.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
    public bool isChecked;

    private void OnClick()
    {
        isChecked = !isChecked;
    }
}

// Stand-in for the NGUI toolkit's UISlider: a bar filled to its value, 0 to 1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public float sliderValue;
}

// Stand-in for the NGUI toolkit's UILabel: keeps the text it shows.
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField]
    private string mText = string.Empty;

    public string text
    {
        get { return mText; }
        set { mText = value; }
    }
}

// Stand-in for the NGUI toolkit's UISprite: keeps the name of the sprite it shows.
using UnityEngine;

public class UISprite : UIWidget
{
    [SerializeField]
    private string mSpriteName = string.Empty;

    public UIAtlas atlas { get; set; }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }


    // Sizes the widget to its sprite; there is no art here to size it to.
    public void MakePixelPerfect()
    {
    }

    // Shows another sprite, keeping the widget's size.
    public void SetSpriteWithoutResizing(string name)
    {
        spriteName = name;
    }
}

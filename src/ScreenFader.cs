using UnityEngine;

/// <summary>
/// Draws a one-pixel texture tinted with Color over the whole screen; the component switches itself
/// off whenever alpha is zero, so no overlay is drawn while fully clear.
/// </summary>
public class ScreenFader : MonoBehaviour
{
    Color _color;

    GUIStyle _style;
    Texture2D _texture;

    /// <summary>
	/// Color that the 2d image is drawn.
	/// </summary>
	public Color Color {
        get { return _color; }
        set {
            _color = value;
            InputChanged ();
        }
    }

    /// Sets the level that the screen is faded in or out from tranparent(1.0) to opaque(0.0)
    /// State progates to the color's alpha
    public float Transparency
    {
        get { return 1.0f - _color.a; }
        set {
            // Transparency is the inverse of alpha: setting 0.25 stores alpha 0.75.
            _color.a = 1.0f - value;
            InputChanged ();
        }
    }

    /// Sets the level that the screen is faded in or out from opaque(1.0) to tranparent(0.0)
    /// State progates to the color's alpha
    public float Opacity
    {
        get { return _color.a; }
        set { 
            _color.a = value;
            InputChanged ();
        }
    }
    protected void Awake ()
    {
        // Starts fully transparent black, so the fade begins invisible and the first alpha change
        // enables drawing.
        _color =  new Color(0f,0f,0f,0f);
        _texture = new Texture2D(1,1);
        _texture.SetPixel(0,0,_color);
        _texture.Apply ();
        _style = new GUIStyle();
        _style.normal.background = _texture;
    }

    private void InputChanged ()
    {
        // Every setter routes here, so enabling, disabling and the texture pixel stay in step with
        // the stored color.
        enabled = ( _color.a != 0f ); // disable when transparent
        _texture.SetPixel(0,0,_color);
        // SetPixel has no visible effect until Apply uploads the texture.
        _texture.Apply ();
    }

    /// <summary>
    /// Applies a ScreenFader to the Camera's object and returns the ScreenFader.
    /// NOTE: If the object already contains a ScreenFader the fade script is returned.
    /// </summary>
    /// <param name="cam">Camera.</param>
    public static ScreenFader Apply( Camera cam ) {
        return ScreenFader.Apply ( cam.gameObject );
    }

    /// <summary>
    /// Safe Method to Apply a ScreenFader to a Camera. Verifies that the passed in object is:
    /// 1. non-NULL
    /// 2. has a Camera component
    /// Then applies the ScreenFader script to the Camera object and returns the ScreenFader.
    /// NOTE: If the object already contains a ScreenFader the fade script is returned.
    /// </summary>
    /// <param name="camobj">Camobj.</param>
    public static ScreenFader Apply( GameObject camobj = null ) {
        if (camobj == null) {
            return null;
        }

        Camera   cam = camobj.GetComponent<Camera>();
        if (cam == null) {
            return null;
        }
        // Reuses an existing fader, so calling Apply repeatedly never stacks overlays on one
        // camera.
        ScreenFader fader = cam.gameObject.GetComponent<ScreenFader>();
        if (fader == null) {
            fader = cam.gameObject.AddComponent<ScreenFader>();
        }
        return fader;
    }

    void OnGUI() {
        // Sets the GUI depth so this overlay's order relative to other OnGUI drawing stays fixed.
        GUI.depth = 10;
        GUI.DrawTexture (new Rect(0, 0, Screen.width, Screen.height), _texture, ScaleMode.ScaleAndCrop);
    }
}

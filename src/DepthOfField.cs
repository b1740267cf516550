/*
 * Applies a camera image effect. When BlurAmount is positive, the frame is shrunk to quarter size
 * and blurred in horizontal and vertical passes between two temporary textures. The blur is then
 * blended over the original using near and far depth fade bands and a radial mask. When only
 * RadialColor has alpha, just the radial mask is composited; otherwise the image is copied
 * through. Property setters call InputChanged, so the component stays enabled only while one of
 * those effects has something to draw. While enabled, it holds a pass-through request and asks the
 * camera for a depth texture.
 */
using UnityEngine;

[ExecuteInEditMode()]
[AddComponentMenu("Image Effects/Depth of Field")]
public class DepthOfField : MonoBehaviour {

	// blurring
    [SerializeField]private float	_BlurAmount = 1.0f;
    /// <summary>
    /// Number of horizontal-plus-vertical pass pairs; zero or less composites the downsampled image
    /// without blurring it.
    /// </summary>
    [SerializeField]private int		_BlurIterations = 1;
    /// <summary>
    /// Scales tap offsets in quarter-resolution texels: with spread 1 and width 200, one step is
    /// 1/200 of the texture.
    /// </summary>
    [SerializeField]private float	_BlurSpread = 1.0f;

    /// <summary>
    /// Each setter stores the value and then calls InputChanged, which may enable or disable the
    /// component; writing the private field directly skips that.
    /// </summary>
    public float BlurAmount {
        get { return _BlurAmount; }
        set { _BlurAmount = value; InputChanged(); }
    }
    public int BlurIterations {
        get { return _BlurIterations; }
        set { _BlurIterations = value; InputChanged(); }
    }
    public float BlurSpread {
        get { return _BlurSpread; }
        set { _BlurSpread = value; InputChanged(); }
    }

	// fading and colorization
    [SerializeField]private float			_DofNearA = 650f;
    [SerializeField]private float			_DofNearB = 700f;
	
    [SerializeField]private float			_DofFarA = 1000f;
    [SerializeField]private float			_DofFarB = 1100f;

    public float DofNearA {
        get { return _DofNearA; }
        set { _DofNearA = value; InputChanged(); }
    }
    public float DofNearB {
        get { return _DofNearB; }
        set { _DofNearB = value; InputChanged(); }
    }
    public float DofFarA {
        get { return _DofFarA; }
        set { _DofFarA = value; InputChanged(); }
    }
    public float DofFarB {
        get { return _DofFarB; }
        set { _DofFarB = value; InputChanged(); }
    }
	
	// radial
    [SerializeField]private float				_RadialSizeA;
    [SerializeField]private float				_RadialSizeB;
    [SerializeField]private Vector2				_RadialCenter = new Vector2(0.0f, 0.0f);
    /// <summary>
    /// When BlurAmount is zero or less, this alpha alone decides whether the radial-only pass runs;
    /// the default alpha of 0 leaves it off.
    /// </summary>
    [SerializeField]private Color				_RadialColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);

    public float RadialSizeA {
        get { return _RadialSizeA; }
        set { _RadialSizeA = value; InputChanged(); }
    }
    public float RadialSizeB {
        get { return _RadialSizeB; }
        set { _RadialSizeB = value; InputChanged(); }
    }
    public Vector2 RadialCenter {
        get { return _RadialCenter; }
        set { _RadialCenter = value; InputChanged(); }
    }
    public Color RadialColor {
        get { return _RadialColor; }
        set { _RadialColor = value; InputChanged(); }
    }

    /// <summary>
    /// One array is reused by every QuadUV call; it is allocated in Start, so rendering depends on
    /// Start having run.
    /// </summary>
    Vector2[]	_quadUV;

	/// <summary>
	/// The null check keeps the materials from being rebuilt; index 0 downsamples, 1 blurs and 2
	/// composites, and HideAndDontSave keeps them out of the scene and unsaved.
	/// </summary>
	protected void Awake() {
		if (_material != null) {
			return;
		}
        _material = new Material[3];
        _material[0] = new Material(Shader.Find("Hidden/DepthOfField0"));
        _material[0].hideFlags = HideFlags.HideAndDontSave;
        _material[1] = new Material(Shader.Find("Hidden/DepthOfField1"));
        _material[1].hideFlags = HideFlags.HideAndDontSave;
        _material[2] = new Material(Shader.Find("Hidden/DepthOfField2"));
        _material[2].hideFlags = HideFlags.HideAndDontSave;
    }

    /// <summary>
    /// Returns null, instead of throwing, when the materials are not built or the index is past the
    /// end.
    /// </summary>
    protected Material material(int i) {
		if (_material == null || i >= _material.Length) {
			return null;
		}
        return _material[i];
    }

    /// <summary>
    /// Set by Apply only when the camera had no depth texture before, so OnDisable clears the depth
    /// flag just in that case.
    /// </summary>
    bool _resetDTM = false;
    /// <summary>
    /// The pass-through counter is raised before the shader check, so it is already counted when an
    /// unsupported shader disables this component.
    /// </summary>
    protected void OnEnable() {
	    PassThroughEffect.EnablePassthrough();
        for (int i = 0; i < _material.Length; i++) {
            if (_material[i] == null || !_material[i].shader.isSupported) {
                enabled = false;
                return;
            }
        }

        if (camera != null) {
            camera.depthTextureMode |= DepthTextureMode.Depth;
        }
    }

    /// <summary>
    /// Mirrors OnEnable by releasing the pass-through request.
    /// </summary>
    protected void OnDisable() {
        if (_resetDTM && camera != null) {
            camera.depthTextureMode &= ~DepthTextureMode.Depth;
        }
	    PassThroughEffect.EnablePassthrough(false);
	}

	protected void Start() {
		if (!SystemInfo.supportsImageEffects) {
			enabled = false;
			return;
		}
        _quadUV = new Vector2[4];
	}

    private Material[]	_material;

	/// <summary>
	/// Blur or a visible radial color keeps the component on. Because OnRenderImage calls this in
	/// its copy branch, a component left enabled with nothing to draw switches itself off after one
	/// frame.
	/// </summary>
	protected void InputChanged() {
		if (_BlurAmount > 0.0f) {
			enabled = true;
			return;
		} else if (_RadialColor.a > 0.0f) {
			enabled = true;
			return;
		}
        enabled = false;
    }

    /// <summary>
    /// Fills corners of a square around (xlate, xlate); off 0.5 and xlate 0 give (-0.5,-0.5),
    /// (-0.5,0.5), (0.5,0.5), (0.5,-0.5). The same array is overwritten on the next call.
    /// </summary>
    protected Vector2[] QuadUV(float off, float xlate) {
        _quadUV[0].Set(-off + xlate, -off + xlate);
        _quadUV[1].Set(-off + xlate,  off + xlate);
        _quadUV[2].Set( off + xlate,  off + xlate);
        _quadUV[3].Set( off + xlate, -off + xlate);
        return _quadUV;
    }

    /// <summary>
    /// Example: A 0.2 and B 0.6 give C = 2.5, and a 160x90 size gives aspect 0.5625. Equal sizes
    /// use float.MaxValue instead of dividing by zero.
    /// </summary>
    protected Vector4 RadialParam(int tw, int th) {
        float A = Mathf.Max(_RadialSizeA, 0.0f);
        float B = Mathf.Max(A, _RadialSizeB);
        float C = A == B ? float.MaxValue : 1.0f / (B - A);
        return new Vector4(A, C, (float)th / (float)tw, 1.0f);
    }
	
    /// <summary>
    /// The defaults 650/700 and 1000/1100 pack as (650, 0.02, 1000, 0.01).
    /// </summary>
    protected Vector4 DofParam() {
        return new Vector4(_DofNearA, 1.0f / (_DofNearB - _DofNearA)
		, _DofFarA, 1.0f / (_DofFarB - _DofFarA));
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (_BlurAmount > 0.0f) {
            // A shift by 2 divides by four, so 1920x1080 becomes 480x270.
            int w = source.width >> 2;
            int h = source.height >> 2;
            RenderTexture p0 = RenderTexture.GetTemporary(w, h, 0);
            RenderTexture p1 = RenderTexture.GetTemporary(w, h, 0);

            // One full-resolution texel in each direction, which the four ±0.5 taps use while
            // downsampling.
            material(0).SetVector("_tcOffset", new Vector4(-1.0f / source.width, -1.0f / source.height
                    , 1.0f / source.width, 1.0f / source.height));
            // downsample source with 4-screens offsets
            Graphics.BlitMultiTap(source, p0, material(0), QuadUV(0.5f, 0.0f));

            // One quarter-resolution texel, scaled by spread.
            float xs = _BlurSpread / w;
            float ys = _BlurSpread / h;

            // blur passes
            for (int a = 0; a < _BlurIterations; a++)
            {
                // horizontal
                material(1).SetVector("offset1", new Vector2(1.3846154f * xs, 0.0f));
                material(1).SetVector("offset2", new Vector2(3.2307692f * xs, 0.0f));
                // Ping-pongs p0 to p1 and back, so each iteration leaves its result in p0.
                Graphics.BlitMultiTap(p0, p1, material(1), QuadUV(0.5f, 0.0f));

                // vertical
                material(1).SetVector("offset1", new Vector2(0.0f, 1.3846154f * ys));
                material(1).SetVector("offset2", new Vector2(0.0f, 3.2307692f * ys));
                Graphics.BlitMultiTap(p1, p0, material(1), QuadUV(0.5f, 1.0f));
            }

            // composite blurred
            material(2).SetVector("_DofParam", this.DofParam());
            // This passes the quarter size and the radial-only branch passes the full size; only
            // the aspect component depends on it.
            material(2).SetVector("_RadialParam", RadialParam(w, h));
            material(2).SetVector("_RadialCenter", RadialCenter);
            material(2).SetVector("_RadialColor", RadialColor);
            material(2).SetFloat("_BlurAmount", _BlurAmount);
            material(2).SetTexture("_BlurTex", p0);
            Graphics.Blit(source, destination, material(2), 0);

            // Released only after the composite blit that reads p0 has run.
            RenderTexture.ReleaseTemporary(p0);
            RenderTexture.ReleaseTemporary(p1);
        }
        else if (_RadialColor.a > 0.0f)
        {
            // composite radial
            material(2).SetVector("_RadialParam", RadialParam(source.width, source.height));
            material(2).SetVector("_RadialCenter", RadialCenter);
            material(2).SetVector("_RadialColor", RadialColor);
            Graphics.Blit(source, destination, material(2), 1);
        }
        else
        {
            // nothing
            Graphics.Blit(source, destination, material(2), 2);
            InputChanged();
        }
    }

    /// <summary>
    /// Defaults to Camera.main and returns null if there is none. An existing component is returned
    /// unchanged. The depth flag is checked before AddComponent, because adding the component runs
    /// OnEnable, which sets the flag.
    /// </summary>
    static public DepthOfField Apply(Camera cam = null)
    {
        if (cam == null) {
            cam = Camera.main;
        }
        if (cam != null) {
            DepthOfField D = cam.gameObject.GetComponent<DepthOfField>();
            if (D == null) {
                bool resetDTM = (cam.depthTextureMode & DepthTextureMode.Depth) == 0;
                D = cam.gameObject.AddComponent<DepthOfField>();
                D._resetDTM = resetDTM;
            }
            return D;
        }
        return null;
    }

}

/*
 * Keeps a static registry of pass-through components, each copying its camera image through one
 * shader, plus a shared request counter. EnablePassthrough(true) increments the counter and
 * switches every registered component on when it leaves zero. EnablePassthrough(false) decrements
 * it, switching all of them off when it returns to zero, and does nothing at zero. Components
 * register in Start and take their enabled state from the counter at that moment.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
[AddComponentMenu("Image Effects/Pass Through Effect")]
public class PassThroughEffect : MonoBehaviour {
	
	private static List<PassThroughEffect> _passThroughList = null;

	protected void Start () {
		if (_passThroughList == null){
			_passThroughList = new List<PassThroughEffect>(1);
		}
		_passThroughList.Add(this);

		enabled = _passThroughStack > 0;
	}

	protected void OnDestroy(){
		if (_passThroughList != null && _passThroughList.Contains(this)){
			_passThroughList.Remove(this);
		}
	}

    static private Material _material;
    static private int _passThroughStack = 0;

    /// <summary>
    /// The material is created on first render and shared by all instances.
    /// </summary>
    protected void OnRenderImage(RenderTexture source, RenderTexture destination){
        if (_material == null){
            _material = new Material(Shader.Find("Hidden/PassThroughEffect"));
            _material.hideFlags = HideFlags.HideAndDontSave;
        }
        Graphics.Blit(source, destination, _material, 0);
    }

    /// <summary>
    /// Returns null for a null object or one without a Camera; otherwise reuses an existing
    /// component.
    /// </summary>
    static public PassThroughEffect Apply(GameObject camobj = null) {
		if (camobj == null){
			return null;
		}
		Camera cam = camobj.GetComponent<Camera>();
        if (cam == null) {
			return null;
		}
		PassThroughEffect D = cam.gameObject.GetComponent<PassThroughEffect>();
		if (D == null) {
			D = cam.gameObject.AddComponent<PassThroughEffect>();
		}
		return D;
    }

    static public void EnablePassthrough(bool enable = true) {
        if (enable) {
            if (_passThroughStack == 0 && _passThroughList != null){
				foreach (PassThroughEffect passThrough in _passThroughList){
					if (passThrough != null){
						passThrough.enabled = true;    
					}
				}
			}
            ++_passThroughStack;
        } else if (_passThroughStack > 0) {
            --_passThroughStack;
            if (_passThroughStack == 0 && _passThroughList != null){
				foreach (PassThroughEffect passThrough in _passThroughList){
					if (passThrough != null){
						passThrough.enabled = false;    
					}
				}
			}
		}
	}

}

/*
 * Fades every UIWidget under this object toward a target alpha, scaling each widget's first-seen
 * alpha by the current value, and can also shrink the transform with it. The public setters change
 * the target, or jump straight to it, and then call LateUpdate so the change shows at once.
 * Excluded widgets keep their recorded alpha.
 */
using UnityEngine;
using System.Collections.Generic;


public class AlphaFade : MonoBehaviour {

	public float FadeRate = 5f;
	public bool Scaling = false;

	private float _alpha = 1f;
	private float _target = 1f;
	private float _cooldown = 0f;
	private Transform _trans = null;
	private Vector3 _scale = Vector3.zero;

	/**
	 * The dictionary of widgets that we fade.
	 */
	private Dictionary<UIWidget, float> _oldAlpha = new Dictionary<UIWidget, float>();

	/**
	 * The set of widgets that should be excluded from the fade.
	 */
	private HashSet<UIWidget> _exclude = new HashSet<UIWidget>();

	/**
	 * The current alpha value of the panel.
	 */
	public float Alpha {
		get { return _alpha; }
	}

	public void Exclude(GameObject group) {
		_exclude.Clear();
		if(group != null) {
			UIWidget[] widgets = group.GetComponentsInChildren<UIWidget>();
			foreach(UIWidget widget in widgets) {
				_exclude.Add(widget);
			}
		}
		// Applies the new exclusion now instead of waiting for the next frame.
		LateUpdate();
	}

	/**
	 * Hides the panel.
	 */
	public void Hide(bool fade = false) {
		SetAlpha(0f, fade);
	}
	
	/**
	 * Makes the panel visible.
	 */
	public void Show(bool fade = false) {
		SetAlpha(1f, fade);
	}

	/**
	 * Sets the target alpha value directly.
	 */
	public void SetAlpha(float targetAlpha, bool fade = false, float delay = 0) {
		if(fade) {
			_target = targetAlpha;
		} else {
			_alpha = targetAlpha;
			_target = targetAlpha;
		}
		_cooldown = delay;
		LateUpdate();
	}

	void SetWidgetAlpha (GameObject group, float alpha) {
		UIWidget[] widgets = group.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget widget in widgets) {
			if(!_oldAlpha.ContainsKey(widget)) {
				// The first-seen alpha is stored once, so later fades multiply the widget's own
				// alpha and not an already faded one.
				_oldAlpha[widget] = widget.color.a;
			}
			var color = widget.color;
			if(_exclude.Contains(widget)) {
				color.a = _oldAlpha[widget];
			} else {
				color.a = _oldAlpha[widget] * alpha;
			}
			widget.color = color;
		}
	}

	void LateUpdate() {
		if(_cooldown > 0) {
			_cooldown -= Time.deltaTime;
		}
		if(_cooldown <= 0 && _alpha != _target) {
			// With FadeRate 5 and a 0.02 s frame, each step covers 10% of the remaining gap.
			_alpha = Mathf.Lerp(_alpha, _target, FadeRate * Time.deltaTime);
		}

		SetWidgetAlpha (gameObject, _alpha);

		if (_trans == null) {
			_trans = this.transform;
			// The scale at first use becomes the baseline for Scaling.
			_scale = transform.localScale;
		}

		if (Scaling) {
			// The clamp keeps the scale at 1% or more of the baseline, even at alpha 0.
			_trans.localScale = _scale * Mathf.Clamp (_alpha, 0.01f, 1);
		}
	}
}

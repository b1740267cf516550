/*
 * Scrolls a texture offset on this object's renderer over time, but only while the renderer is
 * visible. Awake disables the component, and the visibility callbacks switch it back on only in
 * play mode, so Update runs only while the object is seen. Each frame the offset grows by rate
 * times delta time, wraps to zero past a threshold, can be reshaped by a sine, and is shifted by a
 * fixed offset. OnDestroy puts the offset back to zero.
 */
using System;
using UnityEngine;

public class ScrollingTexture : MonoBehaviour
{
    public bool affectAll;
    public Vector2 UVAnimationRate = new Vector2(1.0f, 0.0f);
    public Vector2 UVAnimationThreshold = new Vector2(0.0f, 0.0f);
    public Vector2 SinusoidalAmplitude = Vector2.zero;
    public Vector2 UVOffset = Vector2.zero;
    public string TextureName = "_MainTex";

    private Vector2 _uvOffset = Vector2.zero;
    private Vector2 uvs = Vector2.zero;

    void Awake()
    {
        enabled = false;
    }

    void OnBecameVisible()
    {
         if (Application.isPlaying)
         {
             enabled = true;
         }
    }

    void OnBecameInvisible()
    {
        enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        var dt = Time.deltaTime;

        _uvOffset.x += UVAnimationRate.x*dt;
        _uvOffset.y += UVAnimationRate.y*dt;

        // A zero threshold means no wrap on that axis. A positive one resets once exceeded and a
        // negative one once passed below; with rate 1 and threshold 2 the offset climbs just past
        // 2 and then drops to 0.
        if (UVAnimationThreshold.x > 0.0f)
        {
            if (_uvOffset.x > UVAnimationThreshold.x) _uvOffset.x = 0.0f;
        }
        else if (UVAnimationThreshold.x < 0.0f)
        {
            if (_uvOffset.x < UVAnimationThreshold.x) _uvOffset.x = 0.0f;
        }

        if (UVAnimationThreshold.y > 0.0f)
        {
            if (_uvOffset.y > UVAnimationThreshold.y) _uvOffset.y = 0.0f;
        }
        else if (UVAnimationThreshold.y < 0.0f)
        {
            if (_uvOffset.y < UVAnimationThreshold.y) _uvOffset.y = 0.0f;
        }

        uvs = _uvOffset;

        // Only a positive amplitude replaces the offset by its sine; amplitude 0.5 at offset π/2
        // gives 0.5.
        if (SinusoidalAmplitude.x > 0.0f) uvs.x = SinusoidalAmplitude.x*Mathf.Sin(uvs.x);
        if (SinusoidalAmplitude.y > 0.0f) uvs.y = SinusoidalAmplitude.y*Mathf.Sin(uvs.y);

        uvs.x += UVOffset.x;
        uvs.y += UVOffset.y;

		if(renderer.enabled) {
			// affectAll writes the shared material, which moves every renderer that uses it;
			// otherwise only this renderer's first material changes.
			if (affectAll)
			{
				if (null == renderer.sharedMaterial) return;
				renderer.sharedMaterial.SetTextureOffset(TextureName, uvs);
			}
			else
			{
				renderer.materials[0].SetTextureOffset(TextureName, uvs);
			}
		}
    }

    void OnDestroy()
    {
        if (renderer != null)
        {
            Material m = affectAll ? renderer.sharedMaterial : renderer.materials[0];
            if (null == m) {
                Console.Write("ScrollingTexture.OnDestroy() renderer.sharedMaterial is null");
                return;
            }
            m.SetTextureOffset(TextureName, Vector2.zero);
        }
    }
}

/*
 * Paints every vertex of the first child skinned mesh with shiftedColor at start, but only when
 * ColorShift is set.
 */
using UnityEngine;

public class RemovableAnimatedObject : MonoBehaviour
{
	public bool ColorShift = false;
	public Vector3 ShiftVariance;

	public Color shiftedColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	void Start()
	{
		if (!ColorShift)
			return;
		SkinnedMeshRenderer skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
		// Writing colors on sharedMesh changes the mesh asset, so other renderers using it also
		// show the color.
		Mesh mesh = skinnedMeshRenderer.sharedMesh;
		Vector3[] vertices = mesh.vertices;
		Color[] colors = new Color[vertices.Length];
		for (int i = 0; i < vertices.Length; i++)
		{
			colors[i] = shiftedColor;
		}
		mesh.colors = colors;
	}
}

/*
 * Exposes rendering statistics from a UnityFrameStatsBuffer, created in Awake, as boxed values for
 * callers. It also exposes the managed heap size.
 */
using System;
using UnityEngine;

public class RenderingProfiler : MonoBehaviour {

	private UnityFrameStatsBuffer mFrameInfo;

	void Awake() {
		// The getters read this buffer, so they rely on Awake having run first.
		mFrameInfo = new UnityFrameStatsBuffer ();
	}

	void Start () {
	}

	public object getDrawCallCount()
	{
		return mFrameInfo.drawCallCount;
	}

	public object getTriCount()
	{
		return mFrameInfo.triCount;
	}

	public object getVrtCount()
	{
		return mFrameInfo.vertCount;
	}

	public object getBatchedDrawCallCount()
	{
		return mFrameInfo.batchedDrawCallCount;
	}

	public object getBatchedTris()
	{
		return mFrameInfo.batchedTris;
	}
	public object getBatchedVerts()
	{
		return mFrameInfo.batchedVerts;
	}
	public object getDrawCallTime()
	{
		return mFrameInfo.drawCallTime;
	}
	public object getBatchDt()
	{
		return mFrameInfo.batchDt;
	}

	public object getTotalMemoryBytes()
	{
		// Passing false reads the current size without forcing a garbage collection first.
		return GC.GetTotalMemory(false);
	}

	// Update is called once per frame
	void Update () {

	}
}

// Stand-in for the engine's frame statistics of its renderer. The renderer is not rebuilt and
// draws nothing, so every count and time is 0.
public class UnityFrameStatsBuffer
{
    public int drawCallCount { get; private set; }
    public int triCount { get; private set; }
    public int vertCount { get; private set; }
    public int batchedDrawCallCount { get; private set; }
    public int batchedTris { get; private set; }
    public int batchedVerts { get; private set; }
    public float drawCallTime { get; private set; }
    public float batchDt { get; private set; }
}

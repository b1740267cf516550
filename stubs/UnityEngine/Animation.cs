// Stand-in for the engine's UnityEngine.Animation: keeps which clip plays; nothing is drawn.
namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer,
        StopAll
    }

    public class AnimationClip : Object
    {
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }

        public bool isPlaying { get; private set; }

        public bool Play(string animation, PlayMode mode)
        {
            isPlaying = true;
            return true;
        }

        public void Rewind()
        {
        }

        public void Sample()
        {
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}

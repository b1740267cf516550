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

    // A clip of an animation, and where it is.
    public class AnimationState
    {
        public float normalizedTime { get; set; }
    }

    public class Animation : Behaviour
    {
        private readonly System.Collections.Generic.Dictionary<string, AnimationState> _states = new System.Collections.Generic.Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }

        public bool isPlaying { get; private set; }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!_states.TryGetValue(name, out state))
                    state = _states[name] = new AnimationState();
                return state;
            }
        }

        public bool Play()
        {
            isPlaying = true;
            return true;
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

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

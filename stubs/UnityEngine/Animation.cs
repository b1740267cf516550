// Stand-in for the engine's UnityEngine.Animation: keeps which clip plays; nothing is drawn, and a
// clip, having no art, lasts the frame it is played in.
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

        public float speed { get; set; } = 1f;
    }

    public class Animation : Behaviour
    {
        private readonly System.Collections.Generic.Dictionary<string, AnimationState> _states = new System.Collections.Generic.Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }

        private int _playedFrame = -1;

        public bool isPlaying
        {
            get { return _playedFrame == Time.frameCount; }
        }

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
            _playedFrame = Time.frameCount;
            return true;
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        public bool Play(string animation, PlayMode mode)
        {
            _playedFrame = Time.frameCount;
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
            _playedFrame = -1;
        }
    }
}

// Stand-in for the engine's UnityEngine.Animation: its clips, by name, play and move on with the
// frames, by their speed over their length; nothing is drawn, and a clip, having no art, lasts a
// second. A clip that plays once stops at its end and is back at its start; one that loops plays
// on, its normalizedTime counting the loops. The animation's clip plays by itself at its start.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer,
        StopAll
    }

    public enum WrapMode
    {
        Once,
        Loop
    }

    public class AnimationClip : Object
    {
        public WrapMode wrapMode { get; set; }
    }

    // A clip of an animation, and where it is.
    public class AnimationState
    {
        public float normalizedTime { get; set; }

        public float speed { get; set; } = 1f;

        internal bool playing;
        internal bool loops;
    }

    public class Animation : Behaviour
    {
        private const float ClipSeconds = 1f;

        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        private bool _started;

        public AnimationClip clip { get; set; }

        public bool isPlaying
        {
            get { return _states.Values.Any(s => s.playing); }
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
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        // Every clip is on the same layer: the others stop, and this one plays on from where it is.
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = this[animation];
            foreach (AnimationState other in _states.Values.Where(s => s != state))
                Stop(other);
            state.playing = true;
            state.loops = clip != null && clip.name == animation && clip.wrapMode == WrapMode.Loop;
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
            foreach (AnimationState state in _states.Values)
                Stop(state);
        }

        private static void Stop(AnimationState state)
        {
            state.playing = false;
            state.normalizedTime = 0f;
        }

        // A frame of the engine: the clip plays at the start, and the playing clips move on.
        internal void Step()
        {
            if (!_started)
            {
                _started = true;
                Play();
            }
            foreach (AnimationState state in _states.Values.Where(s => s.playing))
            {
                state.normalizedTime += Time.deltaTime * state.speed / ClipSeconds;
                if (!state.loops && state.normalizedTime >= 1f)
                    Stop(state);
            }
        }
    }
}

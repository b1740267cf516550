// Stand-in for the tween library Holoville.HOTween: a tween moves properties or fields of an
// object (floats, Vector3s, Colors, or a Vector3's x or y, or along a path of points) to their
// end values over its duration, eased, on the engine stand-in's frames (Time.deltaTime), and calls
// back as it goes and at its end. A sequence plays tweens, intervals and callbacks on one
// timeline. HOTween.To plays a tween at once, unless a sequence takes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
    /// <summary>
    /// Only these six of HOTween's ease types are defined here.
    /// </summary>
    public enum EaseType
    {
        Linear,
        EaseInQuad,
        EaseOutQuad,
        EaseInCubic,
        EaseOutBack,
        EaseOutElastic
    }

    public enum PathType
    {
        Linear,
        Curved
    }

    public class TweenEvent
    {
        public Tweener tween { get; internal set; }
    }

    public abstract class ABSTweenComponent
    {
        public float duration { get; protected set; }

        public float elapsed { get; protected set; }

        public bool isComplete { get; protected set; }

        // Moves the component to time t of its own timeline.
        internal abstract void GoTo(float t);

        public void Play()
        {
            HOTween.Play(this);
        }
    }

    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal EaseType ease = EaseType.EaseOutQuad;
        internal Action onComplete;
        internal Action<TweenEvent> onUpdate;

        public TweenParms Prop(string propertyName, object endValue)
        {
            props.Add(new KeyValuePair<string, object>(propertyName, endValue));
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            ease = easeType;
            return this;
        }

        public TweenParms OnComplete(Action callback)
        {
            onComplete = callback;
            return this;
        }

        public TweenParms OnUpdate(Action<TweenEvent> callback)
        {
            onUpdate = callback;
            return this;
        }
    }

    public class SequenceParms
    {
        internal Action onComplete;

        public SequenceParms OnComplete(Action callback)
        {
            onComplete = callback;
            return this;
        }
    }

    public class Tweener : ABSTweenComponent
    {
        private readonly object _target;
        private readonly TweenParms _parms;
        private object[] _from;

        internal Tweener(object target, float duration, TweenParms parms)
        {
            _target = target;
            this.duration = Math.Max(0f, duration);
            _parms = parms;
        }

        internal override void GoTo(float t)
        {
            if (isComplete)
                return;
            if (_from == null)
                _from = _parms.props.Select(p => Member.Get(_target, p.Key)).ToArray();
            elapsed = Math.Min(t, duration);
            float eased = Easing.Apply(_parms.ease, duration <= 0f ? 1f : elapsed / duration);
            for (int i = 0; i < _parms.props.Count; i++)
                Member.Set(_target, _parms.props[i].Key, Interpolate(_from[i], _parms.props[i].Value, eased));
            if (_parms.onUpdate != null)
                _parms.onUpdate(new TweenEvent { tween = this });
            if (elapsed >= duration)
            {
                isComplete = true;
                if (_parms.onComplete != null)
                    _parms.onComplete();
            }
        }

        private static object Interpolate(object from, object to, float t)
        {
            if (to is PlugVector3X x)
                return new Vector3(Lerp(((Vector3)from).x, x.end, Easing.Apply(x.ease, t)), ((Vector3)from).y, ((Vector3)from).z);
            if (to is PlugVector3Y y)
                return new Vector3(((Vector3)from).x, Lerp(((Vector3)from).y, y.end, Easing.Apply(y.ease, t)), ((Vector3)from).z);
            if (to is PlugVector3Path path)
                return path.At(t);
            if (to is Vector3 v)
                return Vector3.Lerp((Vector3)from, v, t);
            if (to is Color c)
                return Color.Lerp((Color)from, c, t);
            if (from is int)
                return (int)Math.Round(Lerp(Convert.ToSingle(from), Convert.ToSingle(to), t));
            return Lerp(Convert.ToSingle(from), Convert.ToSingle(to), t);
        }

        private static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }
    }

    public class Sequence : ABSTweenComponent
    {
        private readonly SequenceParms _parms;
        private readonly List<KeyValuePair<float, ABSTweenComponent>> _items = new List<KeyValuePair<float, ABSTweenComponent>>();
        private readonly List<KeyValuePair<float, Action>> _callbacks = new List<KeyValuePair<float, Action>>();
        private int _callbacksDone;

        public Sequence() : this(new SequenceParms())
        {
        }

        public Sequence(SequenceParms parms)
        {
            _parms = parms;
        }

        public float Append(ABSTweenComponent tween)
        {
            return Insert(duration, tween);
        }

        public float Insert(float time, ABSTweenComponent tween)
        {
            HOTween.Stop(tween);
            _items.Add(new KeyValuePair<float, ABSTweenComponent>(time, tween));
            duration = Math.Max(duration, time + tween.duration);
            return duration;
        }

        public float AppendInterval(float interval)
        {
            duration += interval;
            return duration;
        }

        public float AppendCallback(Action callback)
        {
            _callbacks.Add(new KeyValuePair<float, Action>(duration, callback));
            return duration;
        }

        internal override void GoTo(float t)
        {
            if (isComplete)
                return;
            elapsed = Math.Min(t, duration);
            foreach (var item in _items.Where(i => i.Key <= elapsed).OrderBy(i => i.Key).ToList())
                item.Value.GoTo(elapsed - item.Key);
            for (; _callbacksDone < _callbacks.Count && _callbacks[_callbacksDone].Key <= elapsed; _callbacksDone++)
                _callbacks[_callbacksDone].Value();
            if (elapsed >= duration)
            {
                isComplete = true;
                if (_parms.onComplete != null)
                    _parms.onComplete();
            }
        }
    }

    public static class HOTween
    {
        public static Tweener To(object target, float duration, TweenParms parms)
        {
            var tween = new Tweener(target, duration, parms);
            Play(tween);
            return tween;
        }

        public static Tweener To(object target, float duration, string propertyName, object endValue)
        {
            return To(target, duration, new TweenParms().Prop(propertyName, endValue));
        }

        internal static void Play(ABSTweenComponent component)
        {
            Runner.Get().Add(component);
        }

        internal static void Stop(ABSTweenComponent component)
        {
            Runner.Remove(component);
        }
    }

    // The object that runs the playing tweens each frame.
    internal class Runner : MonoBehaviour
    {
        private static Runner _instance;
        private readonly List<KeyValuePair<ABSTweenComponent, float>> _playing = new List<KeyValuePair<ABSTweenComponent, float>>();

        internal static Runner Get()
        {
            if (_instance == null)
                _instance = new GameObject("HOTween").AddComponent<Runner>();
            return _instance;
        }

        internal void Add(ABSTweenComponent component)
        {
            _playing.RemoveAll(p => p.Key == component);
            _playing.Add(new KeyValuePair<ABSTweenComponent, float>(component, 0f));
        }

        internal static void Remove(ABSTweenComponent component)
        {
            if (_instance != null)
                _instance._playing.RemoveAll(p => p.Key == component);
        }

        private void Update()
        {
            foreach (var playing in _playing.ToList())
            {
                if (!_playing.Contains(playing))
                    continue;
                float t = playing.Value + Time.deltaTime;
                int index = _playing.IndexOf(playing);
                _playing[index] = new KeyValuePair<ABSTweenComponent, float>(playing.Key, t);
                playing.Key.GoTo(t);
                if (playing.Key.isComplete)
                    _playing.RemoveAll(p => p.Key == playing.Key);
            }
        }
    }

    internal static class Member
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static object Get(object target, string name)
        {
            PropertyInfo property = target.GetType().GetProperty(name, Flags);
            return property != null ? property.GetValue(target) : target.GetType().GetField(name, Flags).GetValue(target);
        }

        internal static void Set(object target, string name, object value)
        {
            PropertyInfo property = target.GetType().GetProperty(name, Flags);
            if (property != null)
                property.SetValue(target, Convert(value, property.PropertyType));
            else
            {
                FieldInfo field = target.GetType().GetField(name, Flags);
                field.SetValue(target, Convert(value, field.FieldType));
            }
        }

        private static object Convert(object value, Type type)
        {
            return type.IsInstanceOfType(value) ? value : System.Convert.ChangeType(value, type);
        }
    }

    internal static class Easing
    {
        internal static float Apply(EaseType ease, float t)
        {
            switch (ease)
            {
                case EaseType.EaseInQuad:
                    return t * t;
                case EaseType.EaseOutQuad:
                    return t * (2 - t);
                case EaseType.EaseInCubic:
                    return t * t * t;
                case EaseType.EaseOutBack:
                    const float s = 1.70158f;
                    float u = t - 1;
                    return u * u * ((s + 1) * u + s) + 1;
                case EaseType.EaseOutElastic:
                    return t <= 0 || t >= 1 ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                default:
                    return t;
            }
        }
    }
}

namespace Holoville.HOTween.Core
{
    internal static class Namespace
    {
    }
}

namespace Holoville.HOTween.Plugins
{
    // Moves only the x of a Vector3 to end.
    public class PlugVector3X
    {
        internal readonly float end;
        internal readonly EaseType ease;

        public PlugVector3X(float end, EaseType ease = EaseType.Linear)
        {
            this.end = end;
            this.ease = ease;
        }
    }

    // Moves only the y of a Vector3 to end.
    public class PlugVector3Y
    {
        internal readonly float end;
        internal readonly EaseType ease;

        public PlugVector3Y(float end, EaseType ease = EaseType.Linear)
        {
            this.end = end;
            this.ease = ease;
        }
    }

    // Moves a Vector3 along the points of a path, at even speed between them; a curved path goes
    // through the same points.
    public class PlugVector3Path
    {
        private readonly Vector3[] _points;

        /// <summary>
        /// pathType is ignored here. A Curved path still runs in straight lines from point to
        /// point, whereas HOTween draws a smooth curve through the points.
        /// </summary>
        public PlugVector3Path(Vector3[] points, PathType pathType)
        {
            _points = points;
        }

        internal Vector3 At(float t)
        {
            if (_points.Length == 1 || t <= 0)
                return _points[0];
            if (t >= 1)
                return _points[_points.Length - 1];
            float position = t * (_points.Length - 1);
            int segment = (int)position;
            return Vector3.Lerp(_points[segment], _points[segment + 1], position - segment);
        }
    }
}

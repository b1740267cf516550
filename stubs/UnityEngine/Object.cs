// Stand-in for the engine's UnityEngine.Object: the base of every engine object, with the
// engine's "destroyed objects compare equal to null" rule and its find, destroy and clone calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A destroyed object equals null and tests false; Destroy leaves removal to EngineLoop at
    /// Time.time plus the delay; finding sees only live components on active objects.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        private string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public override string ToString()
        {
            return (name ?? string.Empty) + " (" + GetType().Name + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : base.Equals(other);
        }

        // A number that tells this object from every other.
        public int GetInstanceID()
        {
            return GetHashCode();
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float delay)
        {
            if (IsNull(obj))
                return;
            EngineLoop.ScheduleDestroy(obj, Time.time + delay);
        }

        // A copy of an object with its children and components; of a component, the copy's
        // component.
        public static Object Instantiate(Object original)
        {
            if (original is GameObject o)
                return Prefab.Clone(o);
            // In this stub, anything other than a GameObject or component fails this cast, unlike
            // Unity, which also clones assets such as materials.
            Component c = (Component)original;
            GameObject clone = Prefab.Clone(c.gameObject);
            return clone.components[c.gameObject.components.IndexOf(c)];
        }

        // A copy placed at a position and rotation.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = copy is GameObject o ? o.transform : ((Component)copy).transform;
            t.position = position;
            t.localRotation = rotation;
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        private static Object[] FindObjectsOfType(Type type)
        {
            return EngineLoop.LiveComponents()
                .Where(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy)
                .Cast<Object>().ToArray();
        }
    }
}

// Stand-in for the engine's UnityEngine.Transform: the parent and children of an object, and its
// place, which adds up along its parents (rotation and scale are not applied to it).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(_parent, null) ? localPosition : _parent.position + localPosition; }
            set { localPosition = ReferenceEquals(_parent, null) ? value : value - _parent.position; }
        }

        public Vector3 localEulerAngles { get; set; }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; }

        /// <summary>
        /// A stored value of its own, not tied to localRotation or the parent, unlike Unity's world
        /// rotation, which is derived from them.
        /// </summary>
        public Quaternion rotation { get; set; }

        // Turns the object by angle degrees about axis.
        public void Rotate(Vector3 axis, float angle)
        {
            Rotate(axis * angle);
        }

        // Turns the object by the Euler angles given.
        public void Rotate(Vector3 eulerAngles)
        {
            // Adds to the stored Euler angles, where Unity composes a rotation, so the two agree
            // only in simple cases.
            Quaternion rotation = localRotation;
            rotation.eulerAngles = rotation.eulerAngles + eulerAngles;
            localRotation = rotation;
        }

        public Vector3 localScale { get; set; } = Vector3.one;

        public int childCount
        {
            get { return children.Count; }
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool wasActive = gameObject.activeInHierarchy;
            // Only the world position is kept here; Unity also keeps rotation and scale.
            Vector3 world = position;
            if (!ReferenceEquals(_parent, null))
                _parent.children.Remove(this);
            _parent = newParent;
            if (!ReferenceEquals(newParent, null))
                newParent.children.Add(this);
            if (worldPositionStays)
                position = world;
            bool isActive = gameObject.activeInHierarchy;
            if (!wasActive && isActive)
                EngineLoop.Activate(gameObject);
            else if (wasActive && !isActive)
                EngineLoop.Deactivate(gameObject);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (ReferenceEquals(current, null))
                    return null;
            }
            return current;
        }

        // The engine's older name of Find.
        public Transform FindChild(string name)
        {
            return Find(name);
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in children.ToList())
                foreach (Transform t in child.SelfAndDescendants())
                    yield return t;
        }
    }
}

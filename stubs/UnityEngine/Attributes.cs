// Stand-ins for the engine's script attributes.
using System;

namespace UnityEngine
{
    // Adding the component adds the components it requires first.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }

    // A script that runs in the editor too; it changes nothing at run time.
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    // Where the editor's menu lists a script; it changes nothing at run time.
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    // A public field the editor does not show; it changes nothing at run time.
    public sealed class HideInInspector : Attribute
    {
    }

    // A private field that prefabs set and Instantiate copies.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}

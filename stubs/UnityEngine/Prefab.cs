// Stand-in for the engine's prefabs: a prefab is a JSON file (name.prefab under Resources) that
// names an object, its components with the fields to set on them, and its children:
//   { "name": "MDSDialog",
//     "components": { "MDSDialog": { "TitleLabel": "Title", "ItemLabels": ["gold", "gems"] } },
//     "children": [ { "name": "Title", "components": { "UILabel": {} } } ] }
// A field naming an object or component takes the object at that path below the component's
// own ("." is the object itself, "/" the prefab's root, "/path" starts at the root, "@path" another
// prefab); a JSON array fills an array or a list; a JSON object fills a [Serializable] class of the
// script's, whose fields resolve alike; any other field takes the value as it is. Components are
// found by their class name, as the engine finds a scene's scripts; an object's place is its
// Transform's ("Transform": { "localPosition": { "z": -10 } }). Instantiate clones an object
// with its children, components and the fields the engine keeps (public or [SerializeField], of a
// kind it serializes), each array and list a copy of its own, pointing references inside the
// object (and inside its [Serializable] classes) at their clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Prefab
    {
        private static readonly Dictionary<string, GameObject> _loaded = new Dictionary<string, GameObject>();

        public static GameObject Load(string path, string file)
        {
            GameObject prefab;
            if (_loaded.TryGetValue(path, out prefab) && !prefab.destroyed)
                return prefab;
            using (JsonDocument json = JsonDocument.Parse(File.ReadAllText(file)))
            {
                var fields = new List<KeyValuePair<Component, JsonProperty>>();
                prefab = Build(json.RootElement, null, fields);
                prefab.isPrefabAsset = true;
                foreach (var field in fields)
                    SetMember(field.Key, field.Value.Name, Resolve(prefab, field.Key.gameObject, field.Value.Value, MemberType(field.Key, field.Value.Name)));
            }
            _loaded[path] = prefab;
            return prefab;
        }

        private static GameObject Build(JsonElement element, Transform parent, List<KeyValuePair<Component, JsonProperty>> fields)
        {
            var o = new GameObject(element.GetProperty("name").GetString());
            if (parent == null)
                o.SetActive(false);
            else
                o.transform.SetParent(parent);
            JsonElement part;
            if (element.TryGetProperty("active", out part) && parent != null)
                o.SetActive(part.GetBoolean());
            if (element.TryGetProperty("components", out part))
                foreach (JsonProperty component in part.EnumerateObject())
                {
                    Component c = o.GetComponent(FindType(component.Name)) ?? o.AddComponent(FindType(component.Name));
                    foreach (JsonProperty field in component.Value.EnumerateObject())
                        fields.Add(new KeyValuePair<Component, JsonProperty>(c, field));
                }
            if (element.TryGetProperty("children", out part))
                foreach (JsonElement child in part.EnumerateArray())
                    Build(child, o.transform, fields);
            return o;
        }

        private static Type FindType(string name)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name))
                .FirstOrDefault(t => t != null && typeof(Component).IsAssignableFrom(t));
            if (type == null)
                throw new InvalidOperationException("No component class " + name);
            return type;
        }

        private static Type MemberType(object target, string name)
        {
            MemberInfo member = target.GetType().GetMember(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).First();
            return member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
        }

        private static void SetMember(object target, string name, object value)
        {
            MemberInfo member = target.GetType().GetMember(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).First();
            if (member is FieldInfo f)
                f.SetValue(target, value);
            else
                ((PropertyInfo)member).SetValue(target, value);
        }

        private static object Resolve(GameObject root, GameObject owner, JsonElement value, Type type)
        {
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                JsonElement[] items = value.EnumerateArray().ToArray();
                Array array = Array.CreateInstance(elementType, items.Length);
                for (int i = 0; i < items.Length; i++)
                    array.SetValue(Resolve(root, owner, items[i], elementType), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type, Resolve(root, owner, value, type.GetGenericArguments()[0].MakeArrayType()));
            if (typeof(Object).IsAssignableFrom(type))
            {
                string path = value.GetString();
                GameObject o = path.StartsWith("@") ? Resources.Load<GameObject>(path.Substring(1))
                    : path == "." ? owner
                    : path == "/" ? root
                    : path.StartsWith("/") ? root.transform.Find(path.Substring(1))?.gameObject
                    : owner.transform.Find(path)?.gameObject;
                if (o == null)
                    throw new InvalidOperationException("No object " + path + " for " + root.name);
                return type == typeof(GameObject) ? o : o.GetComponent(type);
            }
            if (value.ValueKind == JsonValueKind.Object)
            {
                // A [Serializable] class of the script's, kept inside the component.
                object nested = Activator.CreateInstance(type);
                foreach (JsonProperty field in value.EnumerateObject())
                    SetMember(nested, field.Name, Resolve(root, owner, field.Value, MemberType(nested, field.Name)));
                return nested;
            }
            if (value.ValueKind == JsonValueKind.String)
                return type.IsEnum ? Enum.Parse(type, value.GetString()) : Convert.ChangeType(value.GetString(), type, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value.ValueKind == JsonValueKind.Number ? value.GetDouble() : value.GetBoolean(), type, CultureInfo.InvariantCulture);
        }

        public static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(original, null, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                foreach (FieldInfo field in KeptFields(pair.Key.GetType()))
                    field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
            if (original.isPrefabAsset || original.activeSelf)
                clone.SetActive(true);
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var o = new GameObject(original.name);
            if (parent == null)
                o.SetActive(false);
            else
                o.transform.SetParent(parent);
            map[original] = o;
            map[original.transform] = o.transform;
            o.transform.localPosition = original.transform.localPosition;
            foreach (Component c in original.components.Skip(1).Where(c => !c.destroyed))
                map[c] = o.Attach(c.GetType());
            foreach (Transform child in original.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, o.transform, map);
                if (!child.gameObject.activeSelf)
                    childClone.SetActive(false);
            }
            return o;
        }

        private static IEnumerable<FieldInfo> KeptFields(Type type)
        {
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serialized(f.FieldType))
                        yield return f;
        }

        // What the engine keeps of a field: plain values, its own objects and structs, the
        // script's [Serializable] classes and structs, and arrays and lists of those; not
        // dictionaries or delegates, which a clone has as its own script makes them.
        private static bool Serialized(Type type)
        {
            if (type.IsArray)
                return Serialized(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Serialized(type.GetGenericArguments()[0]);
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || type.IsValueType && (type.Namespace == "UnityEngine" || type.IsDefined(typeof(SerializableAttribute), false))
                || IsSerializableClass(type);
        }

        private static bool IsSerializableClass(object value)
        {
            Type type = value as Type ?? value?.GetType();
            return type != null && type.IsClass && !typeof(Object).IsAssignableFrom(type) && !type.IsArray
                && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(string).Assembly;
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object o)
                return map.TryGetValue(o, out mapped) ? mapped : o;
            if (IsSerializableClass(value))
            {
                object copy = Activator.CreateInstance(value.GetType());
                foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    field.SetValue(copy, Remap(field.GetValue(value), map));
                return copy;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}

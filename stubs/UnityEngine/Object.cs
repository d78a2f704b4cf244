// Stand-in for the Unity engine's UnityEngine.Object (not the engine): names, the null rule for
// destroyed objects, Instantiate that copies a whole hierarchy, Destroy and DestroyImmediate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Destroyed objects stay reachable but compare equal to null. Instantiate first builds
    /// out-of-scene shells for the whole hierarchy and records each original against its copy, so
    /// that CopyFields can redirect references inside the hierarchy; only then does it place,
    /// parent and wake the root.
    /// </summary>
    public class Object
    {
        private string m_objectName = string.Empty;
        internal bool m_destroyed;

        public virtual string name
        {
            get => m_objectName;
            set => m_objectName = value ?? string.Empty;
        }

        public override string ToString() => name;

        /// <summary>A destroyed object compares equal to null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>The copy's root is placed before it wakes.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Copy(original, null, position, rotation);

        /// <summary>
        /// Copies the original. A GameObject or component copies its whole hierarchy, every
        /// component with its serialized fields; references inside the hierarchy point at the
        /// copies. The copy's root is named "&lt;name&gt;(Clone)" and wakes when it is active.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Copy(original, parent, null, null);

        private static T Copy<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneHierarchy(go, parent, position, rotation) as T;
            if (original is Component component)
            {
                GameObject copy = CloneHierarchy(component.gameObject, parent, position, rotation);
                int index = component.gameObject.m_components.IndexOf(component);
                return copy.m_components[index] as T;
            }

            var clone = (Object)Activator.CreateInstance(original.GetType(), true);
            var map = new Dictionary<Object, Object> { [original] = clone };
            // Every field, private ones too, is copied here, while Unity copies only the
            // serialized fields of such an object.
            CopyFields(original, clone, map, true);
            clone.name = original.name + "(Clone)";
            return (T)clone;
        }

        /// <summary>
        /// Destruction happens at once here, while Unity's Destroy waits until the end of the
        /// current frame, so code after this call already sees the object as null.
        /// </summary>
        public static void Destroy(Object obj) => DestroyImmediate(obj);

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) go.DestroyHierarchy();
            else if (obj is Component component) component.gameObject.RemoveComponent(component);
            else obj.m_destroyed = true;
        }

        /// <summary>
        /// The body is empty: Unity moves the object into its own scene that is kept across loads,
        /// while here LoadScene destroys nothing, so no object needs it.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        private static GameObject CloneHierarchy(GameObject original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = CreateShells(original, map, true);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component source && !(source is Transform))
                    CopyFields(source, pair.Value, map, source.GetType().Namespace == "UnityEngine");
            }

            root.name = original.name + "(Clone)";
            root.m_isAsset = false;
            if (position.HasValue) root.transform.localPosition = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            root.transform.SetParent(parent, false);
            root.WakeIfActive();
            return root;
        }

        /// <summary>The copy stays out of the scene until its fields are filled, so nothing wakes early.</summary>
        private static GameObject CreateShells(GameObject original, Dictionary<Object, Object> map, bool isRoot)
        {
            var copy = new GameObject(original.name, false) { m_activeSelf = original.m_activeSelf, m_isAsset = isRoot };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.rotation = original.transform.rotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.m_components)
            {
                if (component is Transform) continue;
                var shell = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(shell);
                map[component] = shell;
            }

            foreach (Transform child in original.transform.m_children)
            {
                GameObject childCopy = CreateShells(child.gameObject, map, false);
                childCopy.transform.SetParent(copy.transform, false);
            }

            return copy;
        }

        /// <summary>
        /// The engine's own components copy all their state; game and plug-in types copy public
        /// fields and [SerializeField] ones, as Unity serializes them.
        /// </summary>
        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, bool allFields)
        {
            for (Type type = source.GetType(); type != null && type != typeof(Component) && type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!allFields && !IsSerialized(field)) continue;
                    if (TryCopyValue(field.GetValue(source), field.FieldType, map, out object value))
                        field.SetValue(target, value);
                }
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute))) return false;
            return field.IsPublic || field.IsDefined(typeof(SerializeField));
        }

        private static bool TryCopyValue(object value, Type fieldType, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            // A null field stays null in the copy, whereas Unity's serializer fills a null field
            // of a serializable class with a new instance and a null array with an empty one.
            if (value == null) return !IsUnserializableClass(fieldType);
            if (value is Object unityObject)
            {
                if (map.TryGetValue(unityObject, out Object mapped)) copy = mapped;
                return true;
            }

            Type type = value.GetType();
            if (type.IsValueType || value is string) return true;
            if (value is Array array)
            {
                Type elementType = type.GetElementType();
                Array result = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (TryCopyValue(array.GetValue(i), elementType, map, out object element)) result.SetValue(element, i);
                }

                copy = result;
                return true;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = type.GetGenericArguments()[0];
                var result = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    TryCopyValue(item, elementType, map, out object element);
                    result.Add(element);
                }

                copy = result;
                return true;
            }

            if (!type.IsSerializable || IsUnserializableClass(type)) return false;
            object nested = Activator.CreateInstance(type, true);
            CopyFields(value, nested, map, false);
            copy = nested;
            return true;
        }

        private static bool IsUnserializableClass(Type type)
        {
            if (type.IsValueType || type == typeof(string) || type.IsArray || typeof(Object).IsAssignableFrom(type)) return false;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return false;
            return !type.IsSerializable || typeof(IDictionary).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}

// Stand-in of Unity's Instantiate: clones a GameObject hierarchy with its serialized fields,
// pointing references inside the hierarchy at their clones, as Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Assembly engineAssembly = typeof(Object).Assembly;

        internal static T Instantiate<T>(T original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
            where T : Object
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                return (T)CloneAsset(original);
            }

            var map = new Dictionary<Object, Object>();
            Loop.BeginDeferred();
            GameObject clone;
            try
            {
                clone = CloneSkeleton(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, pair.Value, map);
                    }
                }
                clone.name = source.name + "(Clone)";
                if (!ReferenceEquals(parent, null))
                {
                    clone.transform.SetParent(parent, worldPositionStays);
                }
                if (position.HasValue)
                {
                    clone.transform.position = position.Value;
                    clone.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                Loop.EndDeferred();
            }
            return original is GameObject ? (T)(Object)clone : (T)map[original];
        }

        private static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static GameObject CloneSkeleton(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            clone.tag = source.tag;
            if (!source.activeSelf)
            {
                clone.SetActive(false);
            }
            map[source] = clone;
            CopyTransform(source.transform, clone.transform);
            map[source.transform] = clone.transform;
            foreach (Component component in source.components)
            {
                if (component is Transform || component.isDestroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.AttachComponent(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneSkeleton(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
                CopyTransform(child, childClone.transform);
            }
            foreach (Component component in source.components)
            {
                if (map.TryGetValue(component, out Object copy) && copy is Component added && !(added is Transform))
                {
                    Loop.OnComponentAdded(added);
                }
            }
            return clone;
        }

        private static void CopyTransform(Transform from, Transform to)
        {
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform a && to is RectTransform b)
            {
                b.anchorMin = a.anchorMin;
                b.anchorMax = a.anchorMax;
                b.pivot = a.pivot;
                b.sizeDelta = a.sizeDelta;
            }
        }

        /// <summary>The fields Unity would serialize: for the project's types public or [SerializeField] ones;
        /// for the stand-in's own types every field not marked [NonSerialized].</summary>
        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    bool engineType = t.Assembly == engineAssembly;
                    if (engineType || (!field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(SerializeField), false))))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(from.GetType()))
            {
                if (TryCopy(field.GetValue(from), field.FieldType, map, 0, out object value))
                {
                    field.SetValue(to, value);
                }
            }
        }

        private static bool TryCopy(object value, Type declared, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            // Null stays null in the clone, whereas Unity's serializer gives a null field of a
            // [Serializable] class type a new default instance.
            if (value == null)
            {
                return true;
            }
            Type type = value.GetType();
            if (value is Object obj)
            {
                copy = map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                return true;
            }
            // Any struct is copied whole, also one whose type lacks [Serializable], which Unity's
            // serializer would leave at its default value.
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
            {
                return true;
            }
            if (depth > 8)
            {
                return false;
            }
            // The clone gets a new, empty event, so listeners set up in the original are not
            // carried over, whereas Unity copies an event's persistent listeners.
            if (value is UnityEventBase)
            {
                copy = Activator.CreateInstance(type, true);
                return true;
            }
            if (value is Array array)
            {
                Array result = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (TryCopy(array.GetValue(i), type.GetElementType(), map, depth + 1, out object element))
                    {
                        result.SetValue(element, i);
                    }
                }
                copy = result;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var result = (IList)Activator.CreateInstance(type);
                Type elementType = type.GetGenericArguments()[0];
                foreach (object item in (IList)value)
                {
                    result.Add(TryCopy(item, elementType, map, depth + 1, out object element) ? element : null);
                }
                copy = result;
                return true;
            }
            // The value's runtime type decides here, so a field declared as an interface or base
            // class that holds a [Serializable] object is deep-copied as its actual type, whereas
            // Unity's serializer goes by the field's declared type.
            if (type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == engineAssembly)
            {
                object result = Activator.CreateInstance(type, true);
                foreach (FieldInfo field in SerializedFields(type))
                {
                    if (TryCopy(field.GetValue(value), field.FieldType, map, depth + 1, out object fieldValue))
                    {
                        field.SetValue(result, fieldValue);
                    }
                }
                copy = result;
                return true;
            }
            return false;
        }
    }
}

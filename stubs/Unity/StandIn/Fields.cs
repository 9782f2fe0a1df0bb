// The stand-in's own control surface (not Unity API): sets and reads a component's serialized fields,
// as a scene or prefab load would.
using System;
using System.Reflection;

namespace UnityStandIn
{
    public static class Fields
    {
        private static FieldInfo Find(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field;
                }
            }
            throw new MissingFieldException(type.FullName, name);
        }

        /// <summary>Sets the named field (of any visibility, in the type or its bases); returns the target.</summary>
        public static T Set<T>(T target, string name, object value)
        {
            Find(target.GetType(), name).SetValue(target, value);
            return target;
        }

        public static TValue Get<TValue>(object target, string name) => (TValue)Find(target.GetType(), name).GetValue(target);
    }
}

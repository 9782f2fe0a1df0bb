// Stand-in of the UnityEngine.Serialization namespace (Unity's engine API): imported by the scripts, none of its types used.
using System;

namespace UnityEngine.Serialization
{
    /// <summary>Names a field's former serialized name; only marks code here.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
    }
}

// Stand-in of UnityEngine.InputSystem.Utilities.ReadOnlyArray (Unity's Input System package) for running the scripts under plain .NET.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    /// <summary>A read-only view of an array, as the Input System hands out its control lists.</summary>
    public readonly struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] items;

        public ReadOnlyArray(TValue[] array)
        {
            items = array;
        }

        public int Count => items?.Length ?? 0;

        public TValue this[int index] => items[index];

        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)(items ?? new TValue[0])).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

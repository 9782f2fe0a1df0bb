// Stand-in of UnityEngine.Animator (Unity's engine API) for running the scripts under plain .NET.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// An animator without a controller: it plays nothing and keeps its parameters by hash, so a test can read
    /// them back. Every parameter exists; a trigger stays set (GetBool reads it) until ResetTrigger, since no state
    /// machine consumes it.
    /// </summary>
    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        [NonSerialized] private readonly Dictionary<int, int> integers = new Dictionary<int, int>();

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id) => bools[id] = true;

        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));

        public void ResetTrigger(int id) => bools[id] = false;

        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;

        public bool GetBool(string name) => GetBool(StringToHash(name));

        public bool GetBool(int id) => bools.TryGetValue(id, out bool value) && value;

        public void SetInteger(string name, int value) => integers[StringToHash(name)] = value;

        public int GetInteger(string name) => integers.TryGetValue(StringToHash(name), out int value) ? value : 0;

        /// <summary>The CRC-32 of the name's UTF-8 bytes, as a signed int: the same for the same name in every run.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return unchecked((int)~crc);
        }
    }
}

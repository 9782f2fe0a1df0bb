// The stand-in's own control surface (not Unity API): what Debug logged, kept for tests and echoed to the console.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityStandIn
{
    public static class Logs
    {
        private static readonly object gate = new object();
        private static readonly List<(LogType type, string message)> entries = new List<(LogType, string)>();

        /// <summary>Whether log lines go to the console too.</summary>
        public static bool Echo { get; set; } = true;

        internal static void Add(LogType type, string message)
        {
            lock (gate)
            {
                entries.Add((type, message));
                if (Echo)
                {
                    Console.WriteLine(type == LogType.Log ? message : $"[{type}] {message}");
                }
            }
        }

        public static List<(LogType type, string message)> Entries
        {
            get
            {
                lock (gate)
                {
                    return entries.ToList();
                }
            }
        }

        public static List<string> Errors => Entries.Where(e => e.type == LogType.Error || e.type == LogType.Exception).Select(e => e.message).ToList();

        public static void Clear()
        {
            lock (gate)
            {
                entries.Clear();
            }
        }
    }
}

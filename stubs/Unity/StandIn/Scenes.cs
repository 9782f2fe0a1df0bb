// The stand-in's own control surface (not Unity API): scene builders that SceneManager loads by name.
using System;
using UnityEngine;

namespace UnityStandIn
{
    public static class Scenes
    {
        /// <summary>Registers the objects a scene holds: the builder runs at each load of that name.</summary>
        public static void Register(string name, Action build) => SceneRegistry.Builders[name] = build;

        public static void Clear() => SceneRegistry.Builders.Clear();
    }
}

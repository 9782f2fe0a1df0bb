// Stand-in of UnityEngine.UI.Selectable and ColorBlock (Unity's engine API) for running the scripts under plain .NET.
// Transitions are not animated: interactable, transition and colours are plain state.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The tint colours are left out: nothing draws them here.</summary>
    [Serializable]
    public struct ColorBlock
    {
        public float fadeDuration { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition
        {
            None,
            ColorTint
        }

        public bool interactable { get; set; } = true;

        public Transition transition { get; set; } = Transition.ColorTint;

        public ColorBlock colors { get; set; } = new ColorBlock { fadeDuration = 0.1f };
    }
}

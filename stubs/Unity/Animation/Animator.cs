// Stand-in of UnityEngine.Animator (Unity's engine API) for running the scripts under plain .NET.
using System.Text;

namespace UnityEngine
{
    /// <summary>An animator without a controller: it plays nothing, and nothing reads its parameters back, so setting one does nothing.</summary>
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;

        public void SetTrigger(string name)
        {
        }

        public void SetTrigger(int id)
        {
        }

        public void ResetTrigger(string name)
        {
        }

        public void SetBool(string name, bool value)
        {
        }

        public void SetInteger(string name, int value)
        {
        }

        /// <summary>The CRC-32 of the name's UTF-8 bytes, as a signed int: the same for the same name in every run.</summary>
        public static int StringToHash(string name)
            => unchecked((int)~PngEncoder.UpdateCrc(0xFFFFFFFFu, Encoding.UTF8.GetBytes(name ?? "")));
    }
}

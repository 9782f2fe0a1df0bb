// Stand-in of UnityEngine.UnityException (Unity's engine API) for running the scripts under plain .NET.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}

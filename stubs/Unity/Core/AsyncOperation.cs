// Stand-in of UnityEngine.AsyncOperation (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        internal void Complete() => isDone = true;
    }
}

// Stand-in of UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<T> (Unity's Addressables /
// Resource Manager) for running the scripts under plain .NET: every handle the stand-in gives is already done.
using System.Collections;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>Yielded in a coroutine it is a nested routine that ends at once (MoveNext is !IsDone).</summary>
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        private readonly TObject result;
        private readonly bool done;

        internal AsyncOperationHandle(TObject result)
        {
            this.result = result;
            done = true;
        }

        public bool IsDone => done;

        public TObject WaitForCompletion() => result;

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }
    }
}

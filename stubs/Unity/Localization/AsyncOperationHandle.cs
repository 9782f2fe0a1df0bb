// Stand-in of UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<T> (Unity's Addressables /
// Resource Manager) for running the scripts under plain .NET: every handle the stand-in gives is already done.
using System.Collections;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    /// <summary>Yielded in a coroutine it is a nested routine that ends at once (MoveNext is !IsDone).</summary>
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        private readonly TObject result;
        private readonly AsyncOperationStatus status;
        private readonly bool done;

        internal AsyncOperationHandle(TObject result, AsyncOperationStatus status)
        {
            this.result = result;
            this.status = status;
            done = true;
        }

        public TObject Result => result;

        public bool IsDone => done;

        public AsyncOperationStatus Status => status;

        public float PercentComplete => done ? 1f : 0f;

        public TObject WaitForCompletion() => result;

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }
    }
}

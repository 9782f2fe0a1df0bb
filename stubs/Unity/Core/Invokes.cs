// Stand-in of Unity's MonoBehaviour.Invoke / InvokeRepeating scheduler (methods called by name on scaled time).
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Invokes
    {
        private sealed class Entry
        {
            internal MonoBehaviour target;
            internal MethodInfo method;
            internal float time;
            internal float repeatRate;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        internal static void Schedule(MonoBehaviour target, string methodName, float delay, float repeatRate)
        {
            MethodInfo method = Messages.FindMethod(target.GetType(), methodName);
            if (method == null)
            {
                Debug.LogError($"Trying to Invoke method: {target.GetType().Name}.{methodName} couldn't be called.");
                return;
            }
            entries.Add(new Entry { target = target, method = method, time = Time.time + delay, repeatRate = repeatRate });
        }

        internal static void Cancel(MonoBehaviour target) => entries.RemoveAll(e => ReferenceEquals(e.target, target));

        internal static void Run()
        {
            float now = Time.time;
            foreach (Entry entry in entries.ToArray())
            {
                while (entry.time <= now && entries.Contains(entry))
                {
                    if (entry.repeatRate > 0f)
                    {
                        entry.time += entry.repeatRate;
                    }
                    else
                    {
                        entries.Remove(entry);
                    }
                    if (entry.target.isDestroyed || !entry.target.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    try
                    {
                        entry.method.Invoke(entry.target, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e, entry.target);
                    }
                }
            }
        }

        internal static void Clear() => entries.Clear();
    }
}

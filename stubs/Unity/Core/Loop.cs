// Stand-in of Unity's player loop: object registry, lifecycle messages, frame phases and deferred destruction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The message methods Unity finds on a MonoBehaviour by name, bound to one instance.</summary>
    internal sealed class Messages
    {
        private static readonly Dictionary<Type, MethodInfo[]> cache = new Dictionary<Type, MethodInfo[]>();
        /// <summary>
        /// Only these nine messages are ever sent; other Unity messages such as OnApplicationPause,
        /// OnApplicationFocus or OnTransformParentChanged are never called in this stub.
        /// </summary>
        private static readonly string[] names =
        {
            "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy", "OnApplicationQuit"
        };

        internal Action Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;

        internal Messages(MonoBehaviour target)
        {
            MethodInfo[] methods;
            lock (cache)
            {
                if (!cache.TryGetValue(target.GetType(), out methods))
                {
                    methods = new MethodInfo[names.Length];
                    for (int i = 0; i < names.Length; i++)
                    {
                        methods[i] = FindMethod(target.GetType(), names[i]);
                    }
                    cache[target.GetType()] = methods;
                }
            }
            Action Bind(int i) => methods[i] == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), target, methods[i]);
            Awake = Bind(0);
            OnEnable = Bind(1);
            Start = Bind(2);
            FixedUpdate = Bind(3);
            Update = Bind(4);
            LateUpdate = Bind(5);
            OnDisable = Bind(6);
            OnDestroy = Bind(7);
            OnApplicationQuit = Bind(8);
        }

        /// <summary>The most derived parameterless method of that name, of any visibility.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }
    }

    internal static class Loop
    {
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        /// <summary>The behaviours whose Start has not run yet, in the order they were added.</summary>
        private static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
        private static readonly List<(Object target, float time)> destroyQueue = new List<(Object, float)>();
        private static readonly List<GameObject> deferredAwake = new List<GameObject>();
        private static int deferDepth;

        /// <summary>Hooks of other stand-in modules (canvases and web requests; tweens), run once a frame.</summary>
        internal static event Action FrameStarted;
        internal static event Action AfterUpdate;

        internal static void Register(GameObject go) => gameObjects.Add(go);

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.isDestroyed)
                {
                    yield return go;
                }
            }
        }

        internal static bool Deferring => deferDepth > 0;

        /// <summary>Web requests in flight; the stepping methods give them real time to answer.</summary>
        internal static int PendingIo;

        /// <summary>Objects made inside this scope get their Awake and OnEnable when it ends, as a scene load does.</summary>
        internal static void BeginDeferred() => deferDepth++;

        internal static void EndDeferred()
        {
            if (--deferDepth > 0)
            {
                return;
            }
            var roots = new List<GameObject>(deferredAwake);
            deferredAwake.Clear();
            foreach (GameObject go in roots)
            {
                if (go.isDestroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (MonoBehaviour behaviour in go.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    Activate(behaviour);
                }
            }
        }

        internal static void OnComponentAdded(Component component)
        {
            if (!(component is MonoBehaviour behaviour))
            {
                return;
            }
            behaviour.messages = new Messages(behaviour);
            behaviours.Add(behaviour);
            unstarted.Add(behaviour);
            if (behaviour.gameObject.activeInHierarchy)
            {
                if (Deferring)
                {
                    deferredAwake.Add(behaviour.gameObject);
                }
                else
                {
                    Activate(behaviour);
                }
            }
        }

        /// <summary>Awake once, then OnEnable if enabled; used whenever a behaviour comes into an active hierarchy.</summary>
        internal static void Activate(MonoBehaviour behaviour)
        {
            if (behaviour.isDestroyed || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!behaviour.awakeCalled)
            {
                behaviour.awakeCalled = true;
                Call(behaviour, behaviour.messages.Awake);
            }
            if (behaviour.enabled && !behaviour.onEnableCalled && behaviour.gameObject.activeInHierarchy && !behaviour.isDestroyed)
            {
                behaviour.onEnableCalled = true;
                Call(behaviour, behaviour.messages.OnEnable);
            }
        }

        private static void Deactivate(MonoBehaviour behaviour)
        {
            if (behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = false;
                Call(behaviour, behaviour.messages.OnDisable);
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour mono) || mono.messages == null)
            {
                return;
            }
            if (mono.enabled)
            {
                if (mono.gameObject.activeInHierarchy && !(Deferring && !mono.awakeCalled))
                {
                    Activate(mono);
                }
            }
            else
            {
                Deactivate(mono);
            }
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool active)
        {
            if (active && Deferring)
            {
                deferredAwake.Add(go);
                return;
            }
            foreach (MonoBehaviour behaviour in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (active)
                {
                    Activate(behaviour);
                }
                else if (!behaviour.gameObject.activeInHierarchy)
                {
                    Deactivate(behaviour);
                    Coroutines.StopAll(behaviour);
                }
            }
        }

        internal static void Call(MonoBehaviour behaviour, Action message)
        {
            if (message == null)
            {
                return;
            }
            try
            {
                message();
            }
            catch (Exception e)
            {
                Debug.LogException(e, behaviour);
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            if (delay <= 0f)
            {
                if (target.destroyRequested)
                {
                    return;
                }
                target.destroyRequested = true;
            }
            destroyQueue.Add((target, Time.time + Math.Max(0f, delay)));
        }

        internal static void DestroyNow(Object target)
        {
            if (Object.IsNull(target))
            {
                return;
            }
            switch (target)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                // Destroying a Transform destroys its whole object here; Unity refuses and logs an
                // error telling the caller to destroy the GameObject instead.
                case Transform t:
                    DestroyGameObject(t.gameObject);
                    break;
                case Component component:
                    DestroyComponent(component);
                    break;
                default:
                    target.isDestroyed = true;
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyGameObject(child.gameObject);
            }
            foreach (Component component in go.components.ToArray())
            {
                DestroyComponent(component);
            }
            go.transform.DetachFromParent();
            go.isDestroyed = true;
            gameObjects.Remove(go);
        }

        private static void DestroyComponent(Component component)
        {
            if (component.isDestroyed)
            {
                return;
            }
            if (component is MonoBehaviour behaviour)
            {
                Deactivate(behaviour);
                Coroutines.StopAll(behaviour);
                Invokes.Cancel(behaviour);
                if (behaviour.awakeCalled)
                {
                    Call(behaviour, behaviour.messages.OnDestroy);
                }
                behaviours.Remove(behaviour);
                unstarted.Remove(behaviour);
            }
            component.isDestroyed = true;
            if (!(component is Transform))
            {
                component.gameObject.components.Remove(component);
            }
        }

        private static void ProcessDestroyQueue()
        {
            float now = Time.time;
            var due = new List<Object>();
            for (int i = 0; i < destroyQueue.Count; i++)
            {
                if (destroyQueue[i].time <= now)
                {
                    due.Add(destroyQueue[i].target);
                    destroyQueue.RemoveAt(i--);
                }
            }
            foreach (Object target in due)
            {
                DestroyNow(target);
            }
        }

        private static bool Runs(MonoBehaviour behaviour)
            => !behaviour.isDestroyed && behaviour.enabled && behaviour.awakeCalled && behaviour.gameObject.activeInHierarchy;

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour behaviour in unstarted.ToArray())
                {
                    if (Runs(behaviour))
                    {
                        behaviour.startCalled = true;
                        unstarted.Remove(behaviour);
                        any = true;
                        Call(behaviour, behaviour.messages.Start);
                    }
                }
            }
        }

        private static void RunPhase(Func<Messages, Action> select)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.startCalled && Runs(behaviour))
                {
                    Call(behaviour, select(behaviour.messages));
                }
            }
        }

        /// <summary>One frame of the player loop, with deltaTime seconds of unscaled time.</summary>
        internal static void Step(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            FrameStarted?.Invoke();
            RunStarts();
            while (Time.NextFixedStep())
            {
                RunPhase(m => m.FixedUpdate);
                Coroutines.Resume(Coroutines.Phase.FixedUpdate);
            }
            Time.EndFixedSteps();
            RunStarts();
            RunPhase(m => m.Update);
            Invokes.Run();
            Coroutines.Resume(Coroutines.Phase.Update);
            AfterUpdate?.Invoke();
            RunPhase(m => m.LateUpdate);
            SceneRegistry.ProcessPending();
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            ProcessDestroyQueue();
        }

        /// <summary>
        /// Only OnApplicationQuit is sent. Unity follows it with OnDisable and OnDestroy as it
        /// tears the scene down; here those come only from Reset, through DestroyNow on each root.
        /// </summary>
        internal static void Quit()
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.awakeCalled && !behaviour.isDestroyed)
                {
                    Call(behaviour, behaviour.messages.OnApplicationQuit);
                }
            }
        }

        /// <summary>Destroys every object and forgets every pending operation (a fresh start for a test).</summary>
        internal static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.isDestroyed && ReferenceEquals(go.transform.parent, null))
                {
                    DestroyNow(go);
                }
            }
            gameObjects.Clear();
            behaviours.Clear();
            unstarted.Clear();
            destroyQueue.Clear();
            deferredAwake.Clear();
            deferDepth = 0;
            Coroutines.Clear();
            Invokes.Clear();
        }
    }
}

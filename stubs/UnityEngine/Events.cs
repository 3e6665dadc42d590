// Stand-in for Unity's UnityEngine.Events, UnityEngine.SceneManagement and UnityEngine.Purchasing: only the members the game calls, doing plainly what Unity does.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() => calls.Clear();
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);

        /// <summary>
        /// Only listeners added with AddListener are called in this stub; Unity's UnityEvent also
        /// calls the persistent listeners set up in the Inspector, which have no counterpart here.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    /// <summary>
    /// A Scene in this stub gives only its name and whether it is valid; Unity's Scene also offers
    /// members such as buildIndex, path, isLoaded and GetRootGameObjects.
    /// </summary>
    public struct Scene
    {
        internal SceneData data;

        public string name => data?.name;
        public bool IsValid() => data != null;
    }

    public class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene() => new Scene { data = Engine.active };
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName, false);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.LoadScene(sceneName, mode == LoadSceneMode.Additive);

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Engine.UnloadScene(sceneName);
            return new AsyncOperation();
        }

        // Loaded with a mode, or unloaded without one; each handler's exception is printed, as Unity does.
        internal static void Raise(SceneData s, LoadSceneMode? mode)
        {
            Delegate d = mode.HasValue ? sceneLoaded : sceneUnloaded;
            foreach (Delegate h in d?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    if (mode.HasValue)
                    {
                        ((UnityAction<Scene, LoadSceneMode>)h)(new Scene { data = s }, mode.Value);
                    }
                    else
                    {
                        ((UnityAction<Scene>)h)(new Scene { data = s });
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        internal static void Clear()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
    }
}

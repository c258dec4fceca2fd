// Plain stand-in for the Unity engine: the scene loader and the player loop, driven by the
// project's console start in place of the Unity editor or player. Not Unity.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Time
    {
        public static double timeAsDouble { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// What the engine does around the scripts: loads a scene (fields set, then Awake and
    /// OnEnable), keeps prefabs as assets, and runs frames (Start, Update, coroutines, Invoke,
    /// LateUpdate).
    /// </summary>
    public static class Host
    {
        internal sealed class PendingInvoke
        {
            internal MonoBehaviour owner;
            internal string methodName;
            internal double time;
        }

        static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int loading;

        /// <summary> Every live component of type T in the scene, in creation order. </summary>
        public static List<T> FindAll<T>()
        {
            var found = new List<T>();
            foreach (GameObject gameObject in scene)
            {
                foreach (Component component in gameObject.components)
                {
                    if (component is T match)
                    {
                        found.Add(match);
                    }
                }
            }
            return found;
        }

        /// <summary> Objects created until EndLoad get their fields set before any Awake, as a scene loads. </summary>
        public static void BeginLoad()
        {
            loading++;
        }

        public static void EndLoad()
        {
            loading--;
            foreach (GameObject gameObject in scene.ToArray())
            {
                if (gameObject.activeInHierarchy)
                {
                    foreach (Component component in gameObject.components.ToArray())
                    {
                        if (component is MonoBehaviour behaviour && !behaviour.awoken)
                        {
                            Wake(behaviour);
                        }
                    }
                }
            }
        }

        /// <summary> Keeps a GameObject as a prefab asset: out of the scene, only cloned by Instantiate. </summary>
        public static void MakePrefab(GameObject prefab)
        {
            prefab.isAsset = true;
            Unregister(prefab);
            foreach (Transform child in prefab.transform.children)
            {
                MakePrefab(child.gameObject);
            }
        }

        /// <summary> Writes a serialized field (or the backing field of a serialized property) as the loader does. </summary>
        public static void Set(object target, string fieldName, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    ?? type.GetField("<" + fieldName + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            throw new ArgumentException(target.GetType().Name + " has no serialized field " + fieldName);
        }

        /// <summary> One frame: Start of new behaviours, Update, coroutines, Invoke timers, LateUpdate. </summary>
        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.timeAsDouble += deltaTime;

            bool startedAny = true;
            while (startedAny)
            {
                startedAny = false;
                foreach (MonoBehaviour behaviour in FindAll<MonoBehaviour>())
                {
                    if (!behaviour.started && behaviour.awoken && behaviour.isActiveAndEnabled)
                    {
                        behaviour.started = true;
                        Send(behaviour, "Start");
                        startedAny = true;
                    }
                }
            }

            SendToStarted("Update");

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                bool due = coroutine.resumeTime >= 0
                    ? Time.timeAsDouble + 1e-6 >= coroutine.resumeTime
                    : Time.frameCount >= coroutine.resumeFrame;
                if (due)
                {
                    Resume(coroutine);
                }
            }
            coroutines.RemoveAll(coroutine => coroutine.finished);

            foreach (PendingInvoke pending in invokes.ToArray())
            {
                if (Time.timeAsDouble + 1e-6 >= pending.time && invokes.Remove(pending) && pending.owner)
                {
                    Send(pending.owner, pending.methodName);
                }
            }

            SendToStarted("LateUpdate");
        }

        /// <summary> Destroys the whole scene and resets the clock, as loading a new scene would. </summary>
        public static void Clear()
        {
            foreach (GameObject gameObject in scene.ToArray())
            {
                if (gameObject && gameObject.transform.parent == null)
                {
                    Object.Destroy(gameObject);
                }
            }
            scene.Clear();
            coroutines.Clear();
            invokes.Clear();
            // Unlike Unity, where Time.timeAsDouble and Time.frameCount keep counting across scene
            // loads, this stub's Clear resets the clock and the frame count to zero.
            Time.timeAsDouble = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            RenderSettings.skybox = null;
        }

        internal static void Resume(Coroutine coroutine)
        {
            if (coroutine.finished || !coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy)
            {
                coroutine.finished = true;
                return;
            }
            if (!coroutine.routine.MoveNext())
            {
                coroutine.finished = true;
                return;
            }
            // Any other yielded value resumes on the next frame here. In Unity, yielding a nested
            // Coroutine waits for it to finish, and WaitForEndOfFrame resumes later in the same
            // frame.
            if (coroutine.routine.Current is WaitForSeconds wait)
            {
                coroutine.resumeTime = Time.timeAsDouble + wait.seconds;
            }
            else
            {
                coroutine.resumeTime = -1;
                coroutine.resumeFrame = Time.frameCount + 1;
            }
        }

        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            loading++;
            GameObject clone = CloneTree(original, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component source && !(source is Transform))
                {
                    CopyFields(source, pair.Value, map);
                }
            }
            loading--;
            if (clone.activeInHierarchy)
            {
                ActiveChanged(clone, true);
            }
            return clone;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            // This stub appends "(Clone)" to every cloned object, children included, while Unity's
            // Instantiate renames only the root.
            GameObject clone = original.transform is RectTransform
                ? new GameObject(original.name + "(Clone)", typeof(RectTransform))
                : new GameObject(original.name + "(Clone)");
            map[original] = clone;
            map[original.transform] = clone.transform;
            if (parent != null)
            {
                clone.transform.SetParent(parent, false);
            }
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localRotation = original.transform.localRotation;
            foreach (Component component in original.components)
            {
                if (!(component is Transform))
                {
                    map[component] = clone.AddComponent(component.GetType());
                }
            }
            foreach (Transform child in original.transform.children)
            {
                CloneTree(child.gameObject, clone.transform, map);
            }
            clone.SetActive(original.activeSelf);
            return clone;
        }

        static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                if (type == typeof(MonoBehaviour))
                {
                    continue;
                }
                // This stub copies every instance field, including private and unserialized ones.
                // It shares List and other reference values with the original and only
                // shallow-copies arrays. Unity's Instantiate copies serialized fields only and
                // gives the clone its own copies of serialized lists and arrays.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(source);
                    if (value is Object reference && map.TryGetValue(reference, out Object mapped))
                    {
                        value = mapped;
                    }
                    else if (value is Array array)
                    {
                        value = array.Clone();
                    }
                    field.SetValue(target, value);
                }
            }
        }

        internal static void Register(GameObject gameObject)
        {
            scene.Add(gameObject);
        }

        internal static void Unregister(GameObject gameObject)
        {
            scene.Remove(gameObject);
        }

        internal static void ComponentAdded(Component component)
        {
            if (loading == 0 && !component.gameObject.isAsset && component.gameObject.activeInHierarchy && component is MonoBehaviour behaviour)
            {
                Wake(behaviour);
            }
        }

        internal static void ComponentRemoved(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                if (behaviour.onEnableCalled)
                {
                    behaviour.onEnableCalled = false;
                    Send(behaviour, "OnDisable");
                }
                StopAll(behaviour);
            }
        }

        internal static void ActiveChanged(GameObject gameObject, bool active)
        {
            if (loading > 0 || gameObject.isAsset)
            {
                return;
            }
            foreach (Component component in gameObject.components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    if (active && !behaviour.awoken)
                    {
                        Wake(behaviour);
                    }
                    else if (active)
                    {
                        EnabledChanged(behaviour, behaviour.enabled);
                    }
                    else
                    {
                        EnabledChanged(behaviour, false);
                        StopAll(behaviour);
                    }
                }
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    ActiveChanged(child.gameObject, active);
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour behaviour, bool enabled)
        {
            if (enabled && !behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = true;
                Send(behaviour, "OnEnable");
            }
            else if (!enabled && behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = false;
                Send(behaviour, "OnDisable");
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type current = type; found == null && current != typeof(MonoBehaviour); current = current.BaseType)
            {
                foreach (MethodInfo method in current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == name && method.GetParameters().Length <= 1)
                    {
                        found = method;
                        break;
                    }
                }
            }
            methods[(type, name)] = found;
            return found;
        }

        static void Wake(MonoBehaviour behaviour)
        {
            behaviour.awoken = true;
            Send(behaviour, "Awake");
            if (behaviour && behaviour.enabled)
            {
                EnabledChanged(behaviour, true);
            }
        }

        static void StopAll(MonoBehaviour behaviour)
        {
            foreach (Coroutine coroutine in coroutines)
            {
                if (coroutine.owner == behaviour)
                {
                    coroutine.finished = true;
                }
            }
        }

        static void SendToStarted(string message)
        {
            foreach (MonoBehaviour behaviour in FindAll<MonoBehaviour>())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled)
                {
                    Send(behaviour, message);
                }
            }
        }

        static void Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), message);
            if (method != null)
            {
                Call(behaviour, method, null);
            }
        }

        internal static void Call(MonoBehaviour behaviour, MethodInfo method, object argument)
        {
            try
            {
                method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException exception)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
            }
        }
    }
}

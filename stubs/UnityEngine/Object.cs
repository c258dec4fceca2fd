// Plain stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject) and the serialization attributes. Not Unity; only what the
// project's scripts and its console start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable 660, 661
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; } = "";

        /// <summary> Destroys at once: OnDisable, then the object is gone and compares equal to null. </summary>
        public static void Destroy(Object obj)
        {
            if (!obj)
            {
                return;
            }
            // A Material, ScriptableObject or other Object that is neither a GameObject nor a
            // Component stays alive here and keeps comparing unequal to null, whereas Unity
            // destroys it. Unity also holds a destruction back until the current frame's updates
            // finish, whereas here it is done before Destroy returns.
            if (obj is GameObject gameObject)
            {
                gameObject.DestroyAll();
            }
            else if (obj is Component component)
            {
                // A Transform is removed here like any other component; Unity refuses to destroy a
                // Transform and logs an error instead.
                component.gameObject.RemoveComponent(component);
            }
        }

        /// <summary> Clones a GameObject with its children and components, field values copied. </summary>
        public static GameObject Instantiate(GameObject original)
        {
            return Host.Clone(original);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !(obj is null) && !obj.destroyed;
        }
    }
#pragma warning restore 660, 661

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        bool active = true;

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            bool rect = Array.IndexOf(componentTypes, typeof(RectTransform)) >= 0;
            Transform newTransform = rect ? new RectTransform() : new Transform();
            newTransform.owner = this;
            components.Add(newTransform);
            transform = newTransform;
            Host.Register(this);
            foreach (Type type in componentTypes)
            {
                if (type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform { get; }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            active = value;
            if (wasActive != activeInHierarchy)
            {
                Host.ActiveChanged(this, activeInHierarchy);
            }
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.owner = this;
            components.Add(component);
            Host.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found && !component.destroyed)
                {
                    return found;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            // The object's own components are searched even when it is inactive; Unity's form
            // without includeInactive returns only components on active objects, this one
            // included.
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in transform.children)
            {
                if (child.gameObject.activeInHierarchy)
                {
                    found = child.gameObject.GetComponentInChildren<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            if (found == null && transform.parent != null)
            {
                found = transform.parent.gameObject.GetComponentInParent<T>();
            }
            return found;
        }

        /// <summary> Calls the named method on every MonoBehaviour of this object, as the Input System's messages do. </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.isActiveAndEnabled)
                {
                    MethodInfo method = Host.FindMethod(behaviour.GetType(), methodName);
                    // With no receiver nothing happens here, whereas Unity's default
                    // RequireReceiver option logs an error.
                    if (method != null)
                    {
                        Host.Call(behaviour, method, value);
                    }
                }
            }
        }

        internal void RemoveComponent(Component component)
        {
            Host.ComponentRemoved(component);
            components.Remove(component);
            component.destroyed = true;
        }

        internal void DestroyAll()
        {
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyAll();
            }
            if (activeInHierarchy)
            {
                Host.ActiveChanged(this, false);
            }
            foreach (Component component in components.ToArray())
            {
                RemoveComponent(component);
            }
            transform.SetParent(null, true);
            destroyed = true;
            Host.Unregister(this);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (gameObject.activeInHierarchy && this is MonoBehaviour behaviour)
                {
                    Host.EnabledChanged(behaviour, value);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && !destroyed && gameObject.activeInHierarchy; }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeTime;
        internal int resumeFrame;
        internal bool finished;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool onEnableCalled;

        /// <summary> Runs to the first yield at once, then on the player loop. </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Host.coroutines.Add(coroutine);
            Host.Resume(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                coroutine.finished = true;
            }
        }

        /// <summary> Stops the coroutine running this very enumerator; a fresh enumerator stops nothing. </summary>
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine coroutine in Host.coroutines)
            {
                if (coroutine.routine == routine)
                {
                    coroutine.finished = true;
                }
            }
        }

        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add(new Host.PendingInvoke { owner = this, methodName = methodName, time = Time.timeAsDouble + time });
        }

        public void CancelInvoke()
        {
            Host.invokes.RemoveAll(pending => pending.owner == this);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Only the constructor runs here; Unity also calls the new instance's Awake and
            // OnEnable.
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Both methods write to the standard error stream, with no Unity console entry and no
            // stack trace.
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }
}

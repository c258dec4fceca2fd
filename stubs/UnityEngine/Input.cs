// Plain stand-in for Unity's Input System package: the mouse the console start moves and the
// value that PlayerInput hands to its action messages. Not the Input System.
namespace UnityEngine.InputSystem
{
    public class Vector2Control
    {
        internal Vector2 state;

        public Vector2 value
        {
            get { return state; }
        }

        public Vector2 ReadValue()
        {
            return state;
        }
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; }

        public Vector2Control position { get; } = new Vector2Control();
        public Vector2Control scroll { get; } = new Vector2Control();
    }

    public static class InputSystem
    {
        /// <summary> Adds a new device; the newest mouse is Mouse.current. </summary>
        public static T AddDevice<T>() where T : Mouse, new()
        {
            var device = new T();
            Mouse.current = device;
            return device;
        }
    }

    /// <summary> The value of an action, as sent with PlayerInput's messages. </summary>
    public class InputValue
    {
        readonly float actuation;

        public InputValue(float actuation)
        {
            this.actuation = actuation;
        }

        public bool isPressed
        {
            get { return actuation >= 0.5f; }
        }
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public static class InputState
    {
        /// <summary> Sets a control's state, as an incoming device event would. </summary>
        public static void Change(Vector2Control control, Vector2 value)
        {
            control.state = value;
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary> The UI input module the scene's event system carries; the scripts only import its namespace. </summary>
    public class InputSystemUIInputModule : MonoBehaviour
    {
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary> The scripts only import this namespace. </summary>
    public static class SceneManager
    {
    }
}

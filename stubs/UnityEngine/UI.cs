// Plain stand-in for Unity's uGUI (UnityEngine.UI) and TextMesh Pro: state only, with the toggle's
// value-changed event that the scene wires. Nothing is drawn. Not Unity.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Slider : MonoBehaviour
    {
        float sliderValue;

        public float maxValue { get; set; } = 1;

        /// <summary> Kept within 0..maxValue. </summary>
        public float value
        {
            get { return sliderValue; }
            // Unlike Unity's Slider, the floor here is always 0 with no minValue, and a change
            // raises no onValueChanged.
            set { sliderValue = Mathf.Clamp(value, 0, maxValue); }
        }
    }

    public class Toggle : MonoBehaviour
    {
        bool on;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        /// <summary> A change calls the listeners the scene wired. </summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        public List<OptionData> options { get; } = new List<OptionData>();

        /// <summary>
        /// Any int is kept here, while TextMesh Pro's TMP_Dropdown clamps value to the option
        /// indices and raises onValueChanged.
        /// </summary>
        public int value { get; set; }
    }
}

// Plain stand-in for Unity UI (UnityEngine.UI): buttons and sliders that the Player clicks and slides, drawing nothing; not the real package.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Slider : MonoBehaviour
    {
        float current;

        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        public float value
        {
            get => current;
            set
            {
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

// Stand-in for the engine's UI and events, TextMeshPro, the Input System, scene management and
// Cinemachine: only the members that src/ calls, plus what the example scene sets.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ToArray().ForEach(l => l());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) => listeners.ToArray().ForEach(l => l(arg0));
    }

    static class ArrayExtensions
    {
        public static void ForEach<T>(this T[] items, System.Action<T> action) => System.Array.ForEach(items, action);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        [SerializeField] float m_FillAmount = 1;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp(value, 0, 1); }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public class ButtonClickedEvent : Events.UnityEvent { }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Empty in this stub, unlike Unity's SceneManager, which has members such as LoadScene.
    /// </summary>
    public static class SceneManager { }
}

namespace UnityEngine.UIElements
{
    public class VisualElement { }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext
        {
            readonly object value;
            public CallbackContext(object value) { this.value = value; }
            /// <summary>
            /// A TValue that does not match the stored value gives default in this stub, unlike the
            /// Input System, which throws.
            /// </summary>
            public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}

namespace Cinemachine
{
    public class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public Transform LookAt, Follow;
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase { }

    public class CinemachineBasicMultiChannelPerlin : MonoBehaviour
    {
        public float m_AmplitudeGain, m_FrequencyGain;
    }

    // Three orbits and three rigs; each rig is a child camera with its noise, made on Awake.
    public class CinemachineFreeLook : CinemachineVirtualCameraBase
    {
        public Orbit[] m_Orbits = { new Orbit(4.5f, 1.75f), new Orbit(2.5f, 3f), new Orbit(0.4f, 1.3f) };
        public float noiseAmplitude = 1, noiseFrequency = 1;
        CinemachineVirtualCamera[] rigs;

        [System.Serializable]
        public struct Orbit
        {
            public float m_Height, m_Radius;
            public Orbit(float h, float r) { m_Height = h; m_Radius = r; }
        }

        void Awake()
        {
            rigs = new CinemachineVirtualCamera[3];
            string[] names = { "TopRig", "MiddleRig", "BottomRig" };
            for (int i = 0; i < 3; i++)
            {
                GameObject rig = new GameObject(names[i]);
                rig.transform.SetParent(transform, false);
                rigs[i] = rig.AddComponent<CinemachineVirtualCamera>();
                CinemachineBasicMultiChannelPerlin noise = rig.AddComponent<CinemachineBasicMultiChannelPerlin>();
                noise.m_AmplitudeGain = noiseAmplitude;
                noise.m_FrequencyGain = noiseFrequency;
            }
        }

        public CinemachineVirtualCameraBase GetRig(int i) => rigs[i];
    }
}

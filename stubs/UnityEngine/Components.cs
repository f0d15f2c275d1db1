// Stand-in for the engine's built-in components: camera, light, renderers, particles, audio and
// the animator with a controller that the scene builds (states entered while their bool is set).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
        public float range = 10;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        [SerializeField] bool emissionEnabled = true;

        public EmissionModule emission => new EmissionModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
        }
    }

    // A blank placeholder clip: a name and a length.
    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        AudioClip playing;
        float startedAt;

        public void Play()
        {
            playing = clip;
            startedAt = Time.unscaledTime;
            if (clip != null) Engine.Print($"sound: {clip.name} ({gameObject.name}, volume {volume:0.##})");
        }

        public bool isPlaying => playing != null && Time.unscaledTime < startedAt + playing.length;
    }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // A state is entered while the bool of its name is set, and left when it clears.
    public class AnimatorState
    {
        public string name;
        public StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
        public string enterEvent, exitEvent;
    }

    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorState> states = new List<AnimatorState>();
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion = true;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly HashSet<AnimatorState> current = new HashSet<AnimatorState>();

        public IReadOnlyDictionary<string, object> Parameters => parameters;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0;
        public void SetTrigger(string name) => parameters[name] = "trigger";

        internal void Evaluate()
        {
            if (runtimeAnimatorController == null) return;
            foreach (AnimatorState state in runtimeAnimatorController.states)
            {
                bool want = GetBool(state.name);
                if (want == current.Contains(state)) continue;
                if (want) current.Add(state); else current.Remove(state);
                foreach (StateMachineBehaviour b in state.behaviours)
                {
                    if (want) b.OnStateEnter(this, default, 0); else b.OnStateExit(this, default, 0);
                }
                string animationEvent = want ? state.enterEvent : state.exitEvent;
                if (animationEvent == null) continue;
                foreach (MonoBehaviour m in GetComponents<MonoBehaviour>()) m.Send(animationEvent);
            }
        }
    }
}

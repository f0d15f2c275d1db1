// Stand-in for the engine's player loop, time, input, console and resources, with the few hosting
// members (Engine.Frame, Engine.Reset, Engine.SendAction, Input.Press/Release, Resources.Register)
// that the console host and the tests use to run a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Mirror")]

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            if (c.Step()) Engine.coroutines.Add(c);
            return c;
        }

        // Calls a message method declared anywhere in the class hierarchy; an exception is logged.
        internal object Send(string message, params object[] args)
        {
            MethodInfo m = Engine.Find(GetType(), message, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Engine.Error(e.InnerException);
                return null;
            }
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        float resumeAt;
        int frame;

        internal bool Step()
        {
            try
            {
                if (!routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Engine.Error(e);
                return false;
            }
            frame = Time.frameCount;
            // Only WaitForSeconds delays the next step here. Any other yielded value resumes on
            // the next frame, a nested Coroutine included, whereas Unity waits for a yielded
            // coroutine to finish.
            resumeAt = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            return true;
        }

        internal bool Ready => frame < Time.frameCount && Time.time >= resumeAt;
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        public static TextWriter Out = Console.Out;
        static string lastLine;
        static int repeats;

        // Console output; a repeat of the line before is counted, not printed again.
        public static void Print(string line)
        {
            if (line == lastLine)
            {
                repeats++;
                return;
            }
            Flush();
            lastLine = line;
            Out.WriteLine(line);
        }

        public static void Flush()
        {
            if (repeats > 0) Out.WriteLine($"  (repeated {repeats} more times)");
            repeats = 0;
            lastLine = null;
        }

        internal static void Error(Exception e)
        {
            MethodBase at = new StackTrace(e).GetFrame(0)?.GetMethod();
            Print($"error: {e.GetType().Name}: {e.Message} (at {at?.DeclaringType?.Name}.{at?.Name})");
        }

        internal static MethodInfo Find(Type type, string name, int arity)
        {
            if (methods.TryGetValue((type, name, arity), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == arity);
            }
            return methods[(type, name, arity)] = found;
        }

        static List<MonoBehaviour> Live() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled && b != null).ToList();

        static bool Runs(MonoBehaviour b) => b != null && b.enabled && b.gameObject.activeInHierarchy;

        static void Call(string message)
        {
            foreach (MonoBehaviour b in Live())
            {
                if (Runs(b) && b.started) b.Send(message);
            }
        }

        static void RunStarts()
        {
            List<MonoBehaviour> pending;
            while ((pending = Live().Where(b => !b.started).ToList()).Count > 0)
            {
                foreach (MonoBehaviour b in pending)
                {
                    b.started = true;
                    if (Runs(b) && b.Send("Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            }
        }

        // One frame: Start, one physics step (FixedUpdate, trigger and collision messages) while time
        // runs, Update, coroutines, animators, LateUpdate, then the destroys that are due.
        public static void Frame()
        {
            Time.Advance();
            RunStarts();
            // FixedUpdate and the physics step run exactly once per frame here. Unity runs them as
            // many times as the accumulated fixed time calls for, which may be none.
            if (Time.timeScale > 0)
            {
                Call("FixedUpdate");
                Physics.Step();
            }
            RunStarts();
            Call("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!Runs(c.owner)) coroutines.Remove(c);
                else if (c.Ready && !c.Step()) coroutines.Remove(c);
            }
            foreach (Animator a in Object.FindObjectsOfType<Animator>())
            {
                try
                {
                    if (a.enabled) a.Evaluate();
                }
                catch (Exception e)
                {
                    Error(e);
                }
            }
            Call("LateUpdate");
            foreach ((Object obj, float time) d in destroyQueue.ToList())
            {
                if (d.time > Time.time) continue;
                destroyQueue.Remove(d);
                Kill(d.obj);
            }
            Input.EndFrame();
        }

        static void Kill(Object obj)
        {
            if (obj is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject root = (obj as GameObject) ?? ((Component)obj).gameObject;
            foreach (GameObject g in root.Tree(false).ToList())
            {
                g.destroyed = true;
                g.components.ForEach(k => k.destroyed = true);
                objects.Remove(g);
            }
            root.transform.Reparent(null);
        }

        // Hosting: ends the scene, every object with it, and sets time, input and physics back.
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList()) Kill(g);
            destroyQueue.Clear();
            coroutines.Clear();
            Time.Reset();
            Input.EndFrame();
            Input.Reset();
            Physics.Reset();
            lastLine = null;
            repeats = 0;
        }

        // Hosting: an Input System action reaches every active behaviour with a public On<Action>.
        public static void SendAction(string action, object value)
        {
            foreach (MonoBehaviour b in Live())
            {
                MethodInfo m = b.GetType().GetMethod("On" + action, new[] { typeof(InputSystem.InputAction.CallbackContext) });
                if (m == null || !Runs(b)) continue;
                try
                {
                    m.Invoke(b, new object[] { new InputSystem.InputAction.CallbackContext(value) });
                }
                catch (TargetInvocationException e)
                {
                    Error(e.InnerException);
                }
            }
        }
    }

    public static class Time
    {
        public const float Step = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            // deltaTime here is always the fixed step times timeScale, so 0.02 at a scale of 1,
            // while in Unity it follows the real frame time.
            deltaTime = Step * timeScale;
            time += deltaTime;
            unscaledTime += Step;
        }

        internal static void Reset()
        {
            timeScale = 1;
            deltaTime = time = unscaledTime = 0;
        }
    }

    public enum KeyCode
    {
        None, Space, Return, Escape, Tab, LeftShift, RightShift, LeftControl, RightControl,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        UpArrow, DownArrow, LeftArrow, RightArrow
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly HashSet<int> mouseHeld = new HashSet<int>(), mouseDown = new HashSet<int>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => mouseDown.Contains(button);

        // Hosting: a press is down on the next frame only, and held until released.
        public static void Press(KeyCode key) { held.Add(key); down.Add(key); }
        public static void Release(KeyCode key) => held.Remove(key);
        public static void PressMouse(int button) { mouseHeld.Add(button); mouseDown.Add(button); }
        public static void ReleaseMouse(int button) => mouseHeld.Remove(button);

        internal static void EndFrame()
        {
            down.Clear();
            mouseDown.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            mouseHeld.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print(message?.ToString());
        /// <summary>
        /// LogError prints to the same output as Log with an error prefix, rather than logging with
        /// the error log type as Unity does.
        /// </summary>
        public static void LogError(object message) => Engine.Print("error: " + message);
        /// <summary>
        /// DrawRay draws nothing here, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static Object Load(string path) => assets.TryGetValue(path, out Object asset) ? asset : null;
        // Hosting: stands in for an asset placed under a Resources folder.
        public static void Register(string path, Object asset) => assets[path] = asset;
    }
}

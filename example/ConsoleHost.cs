// The console host: builds the example scene and plays it from typed commands, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Cinemachine;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public class ConsoleHost
    {
        readonly TextWriter output;

        public ConsoleHost(TextWriter output)
        {
            this.output = output;
            Engine.Out = output;
            ExampleScene.Build();
            // The first frame runs before any input, as on screen: Start wires the buttons.
            Engine.Frame();
            Engine.Flush();
        }

        public void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null) Execute(line);
        }

        public void Execute(string line)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return;
            try
            {
                switch (w[0])
                {
                    case "frames": Frames(int.Parse(w[1])); break;
                    case "key": Hold(() => Input.Press(Enum.Parse<KeyCode>(w[1], true)), () => Input.Release(Enum.Parse<KeyCode>(w[1], true)), w); break;
                    case "mouse": Hold(() => Input.PressMouse(int.Parse(w[1])), () => Input.ReleaseMouse(int.Parse(w[1])), w); break;
                    case "move": case "look": Engine.SendAction(char.ToUpper(w[0][0]) + w[0].Substring(1), new Vector2(F(w[1]), F(w[2]))); break;
                    case "jump": Engine.SendAction("Jump", F(w[1])); break;
                    case "click": Click(w[1]); break;
                    case "place": Find(w[1]).transform.position = new Vector3(F(w[2]), F(w[3]), F(w[4])); break;
                    case "show": Show(); break;
                    default: throw new FormatException("unknown command");
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is InvalidOperationException || e is OverflowException)
            {
                Engine.Print($"? {line.Trim()}: {e.Message}");
            }
            Engine.Flush();
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Engine.Frame();
        }

        static void Hold(Action press, Action release, string[] w)
        {
            int frames = w.Length > 2 ? int.Parse(w[2]) : 1;
            press();
            Frames(frames);
            release();
        }

        static void Click(string name)
        {
            Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name && b.interactable)
                ?? throw new InvalidOperationException("no interactable button " + name);
            button.onClick.Invoke();
        }

        static GameObject Find(string name)
        {
            if (name.StartsWith("#")) return NetworkServer.spawned.TryGetValue(uint.Parse(name.Substring(1)), out NetworkIdentity identity) ? identity.gameObject
                : throw new InvalidOperationException("no network object " + name);
            return UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name)?.gameObject
                ?? throw new InvalidOperationException("no active object " + name);
        }

        static string Path(Component c) => c.transform.parent == null ? c.name : c.transform.parent.name + "/" + c.name;

        void Show()
        {
            output.WriteLine($"time scale {Time.timeScale}");
            foreach (TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMP_Text>()) output.WriteLine($"text {Path(text)}: \"{text.text}\"");
            foreach (Image image in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.GetComponent<Highlight>() == null))
            {
                output.WriteLine($"fill {Path(image)}: {image.fillAmount:0.###}");
            }
            foreach (Highlight h in UnityEngine.Object.FindObjectsOfType<Highlight>()) output.WriteLine($"highlight {Path(h)}: {(h.isHighlightImageActive() ? "on" : "off")}");
            output.WriteLine("open: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.EndsWith("Panel")).Select(Path)));
            CinemachineFreeLook look = UnityEngine.Object.FindObjectOfType<CinemachineFreeLook>();
            output.WriteLine("camera orbits " + string.Join(" ", look.m_Orbits.Select(o => o.m_Height)) + ", noise " + string.Join(" ", Enumerable.Range(0, 3)
                .Select(i => look.GetRig(i).GetComponentInChildren<CinemachineBasicMultiChannelPerlin>()).Select(n => $"{n.m_AmplitudeGain}x{n.m_FrequencyGain}")));
            foreach (NetworkIdentity identity in NetworkServer.spawned.Values.Where(i => i != null))
            {
                output.WriteLine($"#{identity.netId} {identity.name} at {identity.transform.position}");
                if (identity.GetComponent<PlayerController>() == null) continue;
                Animator animator = identity.GetComponent<Animator>();
                output.WriteLine("  animator " + string.Join(" ", animator.Parameters.Select(p => $"{p.Key}={p.Value}")) + $" rootMotion={animator.applyRootMotion}");
                output.WriteLine($"  light {identity.GetComponentInChildren<Light>().intensity}, skin {(identity.GetComponentInChildren<SkinnedMeshRenderer>().enabled ? "shown" : "hidden")}"
                    + $", skin state {identity.GetComponent<PlayerController>().skinnedMeshRendererState[0]}");
            }
        }
    }
}

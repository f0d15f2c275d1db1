using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays a fresh example scene through the console host's own frame loop.
public abstract class GameTest
{
    readonly StringWriter output = new StringWriter();
    readonly ConsoleHost host;
    int read;

    protected GameTest()
    {
        host = new ConsoleHost(output);
    }

    // Runs console commands and returns what was printed since the last call.
    protected string Run(params string[] lines)
    {
        foreach (string line in lines) host.Execute(line);
        string all = output.ToString();
        string printed = all.Substring(read);
        read = all.Length;
        return printed;
    }

    protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    // The host's player first, then the remote's.
    protected static PlayerController[] Players => Object.FindObjectsOfType<PlayerController>();

    protected static GameObject Build(string name, params System.Type[] components)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        foreach (System.Type t in components) go.AddComponent(t);
        return go;
    }

    protected static void SetField(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
}

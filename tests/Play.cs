using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example afresh with its own data folder, and plays typed commands.</summary>
public abstract class Play
{
    protected readonly string data = Path.Combine(Path.GetTempPath(), "lmg-tests", Guid.NewGuid().ToString("N"));

    protected Play()
    {
        FireButton.isPressed = false;
        Host.Start(data);
    }

    protected static void Do(params string[] lines)
    {
        foreach (string line in lines) Host.Do(line);
    }

    protected static T Find<T>(string name) where T : Component
    {
        return Array.Find(UnityEngine.Object.FindObjectsOfType<T>(), c => c.name == name);
    }

    protected static string Label(string name) { return Find<UnityEngine.UI.Text>(name).text; }
}

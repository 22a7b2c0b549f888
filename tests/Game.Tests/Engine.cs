// The tests' one shared helper: a fresh engine per test, scene building and the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable
{
    // Exceptions the loop caught and logged, as Unity's console would show them.
    protected readonly List<string> Errors = new List<string>();
    protected readonly List<string> Logs = new List<string>();

    protected EngineTest()
    {
        EngineLoop.Reset();
        UnityEngine.Random.InitState(1);   // the same rolls on every run
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        Logs.Add(condition);
        if (type == LogType.Exception) Errors.Add(condition + "\n" + stackTrace);
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
    }

    protected static GameObject Make(string name, Vector3 position = default(Vector3), params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    protected static T Make<T>(string name, Vector3 position = default(Vector3)) where T : Component
    {
        return Make(name, position).AddComponent<T>();
    }

    // As a scene loads: the inspector's values are set before Awake and OnEnable run.
    protected static T Build<T>(string name, Action<T> setup, Vector3 position = default(Vector3)) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        var c = go.AddComponent<T>();
        setup?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    protected static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    protected static void Frames(int count, float seconds = 1f / 60f)
    {
        for (int i = 0; i < count; i++) EngineLoop.Step(seconds);
    }

    protected static void Seconds(float total, float step = 1f / 60f)
    {
        Frames(Mathf.CeilToInt(total / step - 0.001f), step);
    }

    protected void NoErrors()
    {
        Assert.True(Errors.Count == 0, string.Join("\n", Errors));
    }
}

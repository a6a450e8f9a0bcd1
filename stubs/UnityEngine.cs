// Stand-in for the Unity engine: plain objects with only the members the mod and the host's part call.
// Nothing is rendered; SendMessage plays the engine's lifecycle calls (Awake, OnDestroy). Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name { get; set; }
}

public class GameObject : Object
{
    private readonly List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
    }

    public Transform transform { get; }

    /// <summary>
    /// Unlike Unity, this does not call the component's Awake; SendMessage("Awake") stands in for
    /// that.
    /// </summary>
    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>() where T : Component =>
        components.OfType<T>()
            .Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>()))
            .ToArray();

    // The engine's lifecycle call: the named method, private ones too, on each component.
    public void SendMessage(string methodName)
    {
        foreach (var component in components.ToList())
        {
            component.GetType()
                .GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(component, null);
        }
    }
}

public class Component : Object
{
    internal GameObject gameObject;
}

public class Transform : Component
{
    internal readonly List<Transform> children = new();

    /// <summary>
    /// A null parent throws here, where Unity makes the transform a root; a former parent keeps
    /// this child.
    /// </summary>
    public void SetParent(Transform parent) => parent.children.Add(this);
}

public class MonoBehaviour : Component
{
}

public class Renderer : Component
{
    public Material[] sharedMaterials;
}

public class Material : Object
{
    public Material(Shader shader)
    {
        this.shader = shader;
    }

    public Shader shader { get; set; }
}

public class Shader : Object
{
    private static readonly Dictionary<string, Shader> loaded = new();

    public static Shader Find(string name) => loaded.GetValueOrDefault(name);

    // The host's side: the game, or a bundle, loads a shader so that Find knows it.
    public static Shader Load(string name)
    {
        if (!loaded.ContainsKey(name)) loaded[name] = new Shader { name = name };
        return loaded[name];
    }
}

// Reads the placeholder bundle: one "asset path=shader name" line per material.
public class AssetBundle : Object
{
    private readonly Dictionary<string, Object> assets = new();

    public static AssetBundle LoadFromStream(Stream stream)
    {
        var bundle = new AssetBundle();
        var lines = new StreamReader(stream).ReadToEnd()
            .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        foreach (var line in lines)
        {
            var pathAndShader = line.Split('=');
            bundle.assets[pathAndShader[0]] = new Material(Shader.Load(pathAndShader[1]));
        }

        return bundle;
    }

    public T LoadAsset<T>(string path) where T : Object => assets.GetValueOrDefault(path) as T;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);

    public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);

    public static void LogError(object message) => Console.WriteLine("[Error] " + message);
}

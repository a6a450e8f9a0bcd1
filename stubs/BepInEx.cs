// Stand-in for BepInEx, the plug-in loader: only the members the mod uses. Not BepInEx's code.
using System;
using UnityEngine;

namespace BepInEx;

public class BaseUnityPlugin : MonoBehaviour
{
}

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin : Attribute
{
    public BepInPlugin(string GUID, string Name, string Version)
    {
    }
}

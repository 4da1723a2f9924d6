using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small tools for building a scene in code, as a scene file would hold it. Roots are made
/// inactive so no script wakes before its fields are set; Activate switches them on in order.
/// </summary>
public static class SceneKit
{
    static readonly List<GameObject> roots = new List<GameObject>();

    public static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    public static GameObject Obj(string name, Component parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    public static GameObject Obj(string name, GameObject parent, bool active = true)
    {
        return Obj(name, parent.transform, active);
    }

    /// <summary>A child object holding one component.</summary>
    public static T Make<T>(string name, Component parent, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    public static T Make<T>(string name, GameObject parent, bool active = true) where T : Component
    {
        return Make<T>(name, parent.transform, active);
    }

    /// <summary>A prefab root: it gets no lifecycle and is only cloned.</summary>
    public static GameObject Prefab(string name)
    {
        return new GameObject(name).MakePrefab();
    }

    public static Button Button(string name, Component parent, UnityEngine.Events.UnityAction onClick)
    {
        Button button = Make<Button>(name, parent);
        button.onClick.AddListener(onClick);
        return button;
    }

    public static AnimationEvent Event(float time, string function)
    {
        return new AnimationEvent(time, function);
    }

    /// <summary>
    /// Fills the unset reference fields of the game's scripts under the scene's roots (or a prefab): an engine part
    /// gets a new child named after the field, a game part the one instance among the roots.
    /// Arrays, prefabs and values are set by hand before.
    /// </summary>
    public static void Wire()
    {
        Wire(roots.ToArray());
    }

    public static void Wire(params GameObject[] within)
    {
        List<Component> pool = within.SelectMany(r => r.GetComponentsInChildren<Component>(true)).ToList();
        foreach (Component component in pool.ToArray())
        {
            Type type = component.GetType();
            if (IsEngineType(type))
            {
                continue;
            }
            for (Type t = type; t != null && !IsEngineType(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (field.GetCustomAttribute<HideInInspector>() != null
                        || field.Name.EndsWith("Prefab") || !typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) || (field.GetValue(component) as UnityEngine.Object) != null)
                    {
                        continue;
                    }
                    field.SetValue(component, Part(component, field, pool));
                }
            }
        }
    }

    static UnityEngine.Object Part(Component owner, FieldInfo field, List<Component> pool)
    {
        Type type = field.FieldType;
        if (type == typeof(GameObject))
        {
            return Obj(field.Name, owner);
        }
        if (IsEngineType(type) && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
        {
            if (type == typeof(Transform))
            {
                return Obj(field.Name, owner).transform;
            }
            return Obj(field.Name, owner).AddComponent(type);
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            Component[] found = pool.Where(c => type.IsInstanceOfType(c)).ToArray();
            return found.Length == 1 ? found[0] : null;
        }
        return null;
    }

    static bool IsEngineType(Type type)
    {
        return type.Namespace != null && type.Namespace.StartsWith("UnityEngine");
    }

    /// <summary>Switches the built roots on, in the order they were made.</summary>
    public static void Activate()
    {
        foreach (GameObject root in roots)
        {
            root.SetActive(true);
        }
        roots.Clear();
    }

    public static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}

// Small helpers the scene builders share: objects, components and prefabs, as the editor would
// have put them in a scene.
using UnityEngine;

public static class Build
{
    public static GameObject Object(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.AttachTo(parent);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Object(name, parent).AddComponent<T>();
    }

    // A prefab: kept under the engine's inactive prefab root, so it never runs.
    public static T Prefab<T>(string name) where T : Component
    {
        return Add<T>(name, Engine.Prefabs);
    }

    public static GameObject Prefab(string name)
    {
        return Object(name, Engine.Prefabs);
    }
}

// Small helpers the scene builders share: objects, components, prefabs, box colliders, the blank
// sprite and clip lists, and the intro's and endings' characters, as the editor would have put
// them in a scene.
using System.Collections.Generic;
using UnityEngine;

public static class Make
{
    public static GameObject Object(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.AttachTo(parent);
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Object(name, parent, active).AddComponent<T>();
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

    public static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    // Blank sprites named <name>_0 .. <name>_<count - 1>.
    public static List<Sprite> Sprites(string name, int count)
    {
        var list = new List<Sprite>();
        for (int i = 0; i < count; i++) list.Add(new Sprite { name = name + "_" + i });
        return list;
    }

    // Blank clips named <name>_0 .. <name>_<count - 1>.
    public static List<AudioClip> Clips(string name, int count)
    {
        var list = new List<AudioClip>();
        for (int i = 0; i < count; i++) list.Add(new AudioClip { name = name + "_" + i });
        return list;
    }

    // A character of a staged map (the intro's castle, the good ending's throne room): an animator
    // with its sprite, at (x, y) on its parent.
    public static Animator Character(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        Animator animator = Add<Animator>(name, parent, active);
        animator.gameObject.AddComponent<SpriteRenderer>();
        animator.transform.localPosition = new Vector3(x, y, 0);
        return animator;
    }
}

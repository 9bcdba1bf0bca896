// Stand-in for the Unity engine's player loop: messages, frames, coroutines, destroys and scene
// switches, written for this project. The host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const float FrameTime = 1f / 60f;

        internal static bool building;
        internal static bool quitRequested;
        internal static readonly List<string> exceptions = new List<string>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static string activeScene;
        internal static Action<string> log = System.Console.WriteLine;

        private static readonly List<GameObject> builtObjects = new List<GameObject>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<(GameObject, string)> mouseMessages = new List<(GameObject, string)>();
        private static string pendingScene;
        internal static AsyncOperation pendingLoad;
        private static GameObject prefabRoot;

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAt;
        }

        // The inactive root that holds prefabs: they never run, and they survive scene loads.
        internal static Transform Prefabs
        {
            get
            {
                if (prefabRoot == null)
                {
                    prefabRoot = new GameObject("Prefabs");
                    prefabRoot.activeSelfValue = false;
                    prefabRoot.keepOnLoad = true;
                }
                return prefabRoot.transform;
            }
        }

        internal static void Created(GameObject go)
        {
            objects.Add(go);
            if (building) builtObjects.Add(go);
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour b) behaviours.Add(b);
            if (c is Collider col) colliders.Add(col);
            if (c is Rigidbody r) bodies.Add(r);
            if (c is NavMeshAgent a) agents.Add(a);
            if (c is Camera cam) cameras.Add(cam);
        }

        // ---- messages ----

        internal static object Send(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            // A message whose parameter count differs from the arguments is skipped, unlike Unity,
            // which also calls collision messages declared without their parameter.
            if (m == null || m.GetParameters().Length != args.Length) return null;
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            exceptions.Add(e.ToString());
            log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // The most derived declaration with that name wins, private or public, as the engine does.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethod)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            methods[(type, name)] = found;
            return found;
        }

        internal static void Activate(GameObject go)
        {
            if (building || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) Activate(c);
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour b) || b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabledValue && !b.onEnableCalled && !b.destroyed && b.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Enable(MonoBehaviour b)
        {
            b.onEnableCalled = true;
            Send(b, "OnEnable");
        }

        internal static void Disable(MonoBehaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            Send(b, "OnDisable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b) Disable(b);
            }
            foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            if (body == null) return;
            var r = new Routine { owner = owner, body = body };
            if (Advance(r)) routines.Add(r);
        }

        private static bool Advance(Routine r)
        {
            try
            {
                if (!r.body.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Report(e);
                return false;
            }
            // Only WaitForSeconds delays; any other yielded value, a nested IEnumerator included,
            // resumes next frame, whereas Unity runs a yielded IEnumerator to its end first.
            r.resumeAt = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time;
            return true;
        }

        // ---- destroys and scenes ----

        internal static void QueueDestroy(Object obj)
        {
            if (!Queued(obj)) destroyQueue.Add(obj);
        }

        internal static bool Queued(Object obj)
        {
            return destroyQueue.Contains(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                go.destroyed = true;
                go.transform.AttachTo(null);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    // Destroying a Transform by itself does nothing here, where Unity logs an
                    // error.
                    if (c.gameObject.destroyed) c.destroyed = true;
                    return;
                }
                if (c is MonoBehaviour b)
                {
                    Disable(b);
                    if (b.awoken) Send(b, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        // Mouse messages (OnMouseDown, OnMouseEnter, ...) go to the object's scripts at the start of
        // the next frame, before their Update.
        internal static void QueueMouse(GameObject go, string message)
        {
            mouseMessages.Add((go, message));
        }

        internal static void LoadScene(string name)
        {
            pendingScene = name;
        }

        private static void SwitchScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            }
            destroyQueue.Clear();
            Build(name, sceneBuilders[name]);
        }

        // Runs a builder, gives blank placeholders to the engine-typed fields it left null, then
        // wakes what it built.
        internal static void Build(string sceneName, Action builder)
        {
            activeScene = sceneName;
            building = true;
            builtObjects.Clear();
            try
            {
                builder();
                foreach (GameObject go in builtObjects.ToArray()) Placeholders.Fill(go);
                Placeholders.keepNull.Clear();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in builtObjects.ToArray())
            {
                if (go.transform.parent == null) Activate(go);
            }
            builtObjects.Clear();
        }

        // ---- the frame ----

        internal static void Step()
        {
            // Every frame lasts exactly FrameTime, unlike Unity, where frame time varies.
            Time.Advance(FrameTime);
            Input.BeginFrame();
            foreach ((GameObject go, string message) in mouseMessages.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour b && Runs(b)) Send(b, message);
                }
            }
            mouseMessages.Clear();

            int count = behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (Runs(b) && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            SendStarted(count, "Update");

            foreach (Routine r in routines.ToArray())
            {
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(r);
                }
                else if (Time.time >= r.resumeAt && !Advance(r))
                {
                    routines.Remove(r);
                }
            }

            try
            {
                DG.Tweening.DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
            }
            catch (Exception e)
            {
                Report(e);
            }
            // LateUpdate sees what Update and the tweens moved this frame.
            SendStarted(count, "LateUpdate");

            if (pendingLoad != null) pendingLoad.Tick();
            // Physics steps once per frame, after LateUpdate, unlike Unity, which steps physics at
            // a fixed rate before Update.
            Physics.Step(Time.deltaTime);
            foreach (NavMeshAgent a in agents.ToArray()) a.Move(Time.deltaTime);

            while (destroyQueue.Count > 0)
            {
                Object[] queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in queue) DestroyNow(o);
            }
            behaviours.RemoveAll(x => x.destroyed);
            colliders.RemoveAll(x => x.destroyed);
            bodies.RemoveAll(x => x.destroyed);
            agents.RemoveAll(x => x.destroyed);
            cameras.RemoveAll(x => x.destroyed);

            Input.EndFrame();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                SwitchScene(name);
            }
        }

        private static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.enabledValue && b.gameObject.activeInHierarchy;
        }

        // The message to the first count behaviours that run and have started.
        private static void SendStarted(int count, string message)
        {
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (Runs(b) && b.started) Send(b, message);
            }
        }

        // Finds a live object by name, active ones first.
        internal static GameObject Find(string name)
        {
            // Returning an inactive object when no active one matches differs from Unity's
            // GameObject.Find, which gives only active objects and also takes hierarchy paths with
            // slashes.
            GameObject inactive = null;
            foreach (GameObject go in objects)
            {
                if (go.destroyed || go.name != name) continue;
                if (go.activeInHierarchy) return go;
                if (inactive == null && !IsPrefab(go)) inactive = go;
            }
            return inactive;
        }

        internal static bool IsPrefab(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (t.gameObject == prefabRoot) return true;
            }
            return false;
        }

        // Clears everything, for a fresh start (tests).
        internal static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            colliders.Clear();
            bodies.Clear();
            agents.Clear();
            cameras.Clear();
            routines.Clear();
            destroyQueue.Clear();
            pendingScene = null;
            pendingLoad = null;
            mouseMessages.Clear();
            prefabRoot = null;
            quitRequested = false;
            exceptions.Clear();
            Physics.Reset();
            Steamworks.SteamUserStats.Reset();
            Time.Reset();
            Input.EndFrame();
        }
    }
}

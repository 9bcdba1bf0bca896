// The device side of the start: typed commands become button calls, mouse, wheel and key input, and
// frames. call, click, drag, key, wheel, wait, show, quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Commands
{
    /// <summary>
    /// Every echoed console message, show report and "cannot" or "unknown command" line is written
    /// here.
    /// </summary>
    private readonly TextWriter output;
    /// <summary>
    /// Console messages already echoed, so each ConsoleInformation is printed once even though
    /// Frame scans all behaviours after every step.
    /// </summary>
    private readonly HashSet<ConsoleInformation> printed = new HashSet<ConsoleInformation>();
    /// <summary>
    /// How many times PointAt has aimed at each object, which picks the spot the next click lands
    /// on; an object not yet seen counts as 0.
    /// </summary>
    private readonly Dictionary<GameObject, int> clicks = new Dictionary<GameObject, int>();

    public Commands(TextWriter output)
    {
        this.output = output;
    }

    public void Run(string line)
    {
        // Runs of spaces count as one separator, and a blank line or a line starting with # does
        // nothing.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        // Only parse, lookup and argument failures, including a missing word
        // (IndexOutOfRangeException), become a "cannot" line; any other exception passes up to the
        // caller.
        try
        {
            switch (words[0])
            {
                case "call": Call(words[1], words[2], words.Skip(3).ToArray()); break;
                // A bare "click" presses and releases at the current pointer position without
                // aiming at or messaging any object.
                case "click": Click(words.Length > 1 ? Find(words[1]) : null); break;
                case "drag":
                    // Four words ending in "(x,y)", as in "drag Goblin 1 (40,0)", give a button
                    // drag by a pixel distance; any other form treats every word as an object name
                    // for the pointer to pass over in order.
                    if (words.Length == 4 && words[3].StartsWith("(")) Drag(Find(words[1]), int.Parse(words[2]), Vector(words[3]));
                    else Drag(words.Skip(1).Select(Find).ToArray());
                    break;
                case "key": Key(Enum.Parse<KeyCode>(words[1]), words.Length > 2 ? words[2] : "press"); break;
                // The scroll is set before the frame, so that frame can read it.
                case "wheel": Input.nextScroll = new Vector2(0, float.Parse(words[1], CultureInfo.InvariantCulture)); Frame(); break;
                case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                case "show": Show(words[1]); break;
                // This only sets the flag; the input loop and Wait stop on it.
                case "quit": Engine.quitRequested = true; break;
                default: output.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException || e is InvalidOperationException || e is InvalidCastException || e is OverflowException)
        {
            output.WriteLine("cannot: " + line + " (" + e.Message + ")");
        }
    }

    public void Frame()
    {
        Engine.Step();
        // Iterates over a copy of the behaviour list.
        foreach (MonoBehaviour b in Engine.behaviours.ToArray())
        {
            // HashSet.Add is false for a message already echoed, so each live, non-prefab message
            // prints once, with its text as it reads in the first frame it is seen.
            if (b is ConsoleInformation info && !info.destroyed && !Engine.IsPrefab(info.gameObject) && printed.Add(info)) output.WriteLine("[console] " + info.informationText.text);
        }
        // Destroyed messages are dropped, so the set holds only live ones.
        printed.RemoveWhere(i => i.destroyed);
    }

    public void Wait(float seconds)
    {
        // With a frame time of 0.02 s, "wait 1" gives 50; the small subtraction keeps float error
        // such as 50.0000003 from rounding up to 51 frames.
        int frames = (int)Math.Ceiling(seconds / Engine.FrameTime - 1e-4);
        for (int i = 0; i < frames && !Engine.quitRequested; i++) Frame();
    }

    // A button's OnClick: a public method of a component of the scene, by type or object name.
    public object Call(string target, string method, params string[] args)
    {
        foreach (Component c in Targets(target))
        {
            // Takes the first public instance method with that name whose required parameters fit
            // the given words; for Foo(int a, int b = 2), one or two words match.
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length);
            // A component without a fitting method is skipped, and the next one is tried.
            if (m == null) continue;
            ParameterInfo[] ps = m.GetParameters();
            object[] values = new object[ps.Length];
            // Trailing parameters that got no word take their declared default values.
            for (int i = 0; i < ps.Length; i++) values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
            object result;
            try
            {
                result = m.Invoke(c, values);
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown inside the called method is handed to the engine's report,
                // and the call yields null.
                Engine.Report(e.InnerException);
                result = null;
            }
            // One frame follows the call so its effects are visible to the next command.
            Frame();
            return result;
        }
        // Reached only when no component of the target has a fitting method.
        throw new ArgumentException("no public " + method + " on " + target);
    }

    private object Convert(string arg, Type type)
    {
        if (type == typeof(string)) return arg;
        if (type.IsEnum) return Enum.Parse(type, arg);
        if (type == typeof(GameObject)) return Find(arg);
        // Picks the first component of the named object, or of the named type, that fits the
        // parameter; if none does, First throws InvalidOperationException, which Run reports.
        if (typeof(Component).IsAssignableFrom(type)) return Targets(arg).First(type.IsInstanceOfType);
        if (type == typeof(Vector2)) return Vector(arg);
        // Numbers parse with the invariant culture, so "1.5" means one and a half on any machine.
        return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    // "(x,y)"
    private static Vector2 Vector(string arg)
    {
        // "(3,-2)" loses its outer parentheses, splits into "3" and "-2", and becomes (3, -2); an
        // empty part fails float.Parse.
        float[] v = arg.Trim('(', ')').Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
        if (v.Length != 2) throw new FormatException("not (x,y): " + arg);
        return new Vector2(v[0], v[1]);
    }

    // Components of the live object with that name, or live components of the type with that name.
    private IEnumerable<Component> Targets(string target)
    {
        // An object name wins over a type name; the object's live components, Transform included,
        // are returned.
        GameObject go = Engine.Find(target);
        if (go != null) return go.components.Where(c => !c.destroyed).ToArray();
        // Otherwise every live, non-prefab component whose type or any base type has that name is
        // returned, with those on active objects first.
        return Engine.objects.Where(o => !o.destroyed && !Engine.IsPrefab(o))
            .SelectMany(o => o.components)
            .Where(c => !c.destroyed && IsType(c.GetType(), target))
            .OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1)
            .ToArray();
    }

    private static bool IsType(Type t, string name)
    {
        // Walks the base-type chain, so a base class's name matches every subclass.
        for (; t != null; t = t.BaseType)
        {
            if (t.Name == name) return true;
        }
        return false;
    }

    public static GameObject Find(string name)
    {
        // Throws instead of returning null so that Run reports the missing name.
        return Engine.Find(name) ?? throw new ArgumentException("no object " + name);
    }

    // Successive clicks on one object land on different spots of its box (centre, then the
    // quarters), as a hand would.
    private void PointAt(GameObject go)
    {
        Camera cam = Camera.Main;
        // Without an object or a camera, the pointer stays where it is.
        if (go == null || cam == null) return;
        Vector3 spot = go.transform.position;
        Collider box = go.GetComponent<Collider>();
        clicks.TryGetValue(go, out int n);
        clicks[go] = n + 1;
        // Counts cycle by five: 0 aims at the centre, 1 at (-x, +z), 2 at (-x, -z), 3 at (+x, +z),
        // 4 at (+x, -z), each a quarter of the box size. The z sign comes from the raw count, so
        // at 6 the aim is (-x, -z).
        if (box != null && n % 5 > 0)
        {
            Vector3 size = box.bounds.size;
            spot = spot + new Vector3((n % 5 < 3 ? -0.25f : 0.25f) * size.x, 0, (n % 2 == 0 ? -0.25f : 0.25f) * size.z);
        }
        Input.mousePosition = cam.WorldToScreenPoint(spot);
    }

    // Mouse down then up on the object: its OnMouseDown/OnMouseUp/OnMouseUpAsButton, and a click
    // on its pointer-click handlers.
    public void Click(GameObject go)
    {
        if (go != null)
        {
            // The pointer reaches the object a frame before the press, as a hand would.
            PointAt(go);
            Frame();
        }
        // The press happens even with no object.
        Input.Press(0);
        if (go != null) Engine.QueueMouse(go, "OnMouseDown");
        Frame();
        Input.Release(0);
        if (go != null)
        {
            Engine.QueueMouse(go, "OnMouseUp");
            Engine.QueueMouse(go, "OnMouseUpAsButton");
            // Handlers are collected into an array first, and each one gets left-button event data
            // after the release, before the final frame.
            foreach (IPointerClickHandler h in go.components.OfType<IPointerClickHandler>().ToArray())
            {
                h.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
            }
        }
        Frame();
    }

    // Press on the first object, move over the others, release.
    public void Drag(GameObject[] path)
    {
        // An empty path throws IndexOutOfRangeException, which Run reports.
        PointAt(path[0]);
        Frame();
        Input.Press(0);
        Engine.QueueMouse(path[0], "OnMouseEnter");
        Engine.QueueMouse(path[0], "OnMouseDown");
        Frame();
        for (int i = 1; i < path.Length; i++)
        {
            PointAt(path[i]);
            // Each step moves the pointer, exits the previous object, enters the next, then runs
            // one frame.
            Engine.QueueMouse(path[i - 1], "OnMouseExit");
            Engine.QueueMouse(path[i], "OnMouseEnter");
            Frame();
        }
        Input.Release(0);
        // Up goes to the object the press started on; OnMouseUpAsButton goes only when the path
        // has a single object.
        Engine.QueueMouse(path[0], "OnMouseUp");
        if (path.Length == 1) Engine.QueueMouse(path[0], "OnMouseUpAsButton");
        Frame();
    }

    // A press lasts one frame; a held key stays down over the commands and waits until released.
    public void Key(KeyCode key, string how)
    {
        switch (how)
        {
            case "press": Input.PressKey(key); break;
            // A held key is pressed once and stays in the held set until "release", which only
            // removes it from that set.
            case "hold": Input.PressKey(key); Input.held.Add(key); break;
            case "release": Input.held.Remove(key); break;
            default: throw new ArgumentException("hold or release, not " + how);
        }
        Frame();
    }

    // Press a button (0 left, 1 right, 2 middle) on the object, move the pointer by a distance in
    // screen pixels over ten frames, release: the button as the scripts read it, and the object's
    // begin-drag, drag and end-drag handlers.
    public void Drag(GameObject go, int button, Vector2 distance)
    {
        PointAt(go);
        Frame();
        // The start is read after the pointer has reached the object, so distances are relative to
        // that spot.
        Vector3 start = Input.mousePosition;
        // Each call builds fresh event data carrying the pointer position at that moment.
        PointerEventData Pointer() => new PointerEventData(EventSystem.current) { button = (PointerEventData.InputButton)button, position = new Vector2(Input.mousePosition.x, Input.mousePosition.y) };
        Input.Press(button);
        // OnMouseDown and OnMouseUp are sent only for the left button.
        if (button == 0) Engine.QueueMouse(go, "OnMouseDown");
        Frame();
        foreach (IBeginDragHandler h in go.components.OfType<IBeginDragHandler>().ToArray()) h.OnBeginDrag(Pointer());
        for (int i = 1; i <= 10; i++)
        {
            // Moves a tenth of the distance per step: with (40,0), step 5 puts the pointer 20
            // pixels right of the start and step 10 reaches the full distance.
            Input.mousePosition = new Vector3(start.x + distance.x * i / 10, start.y + distance.y * i / 10, start.z);
            foreach (IDragHandler h in go.components.OfType<IDragHandler>().ToArray()) h.OnDrag(Pointer());
            Frame();
        }
        Input.Release(button);
        // End-drag handlers run after the release, with the pointer at its final position.
        foreach (IEndDragHandler h in go.components.OfType<IEndDragHandler>().ToArray()) h.OnEndDrag(Pointer());
        if (button == 0) Engine.QueueMouse(go, "OnMouseUp");
        Frame();
    }

    // Public values and texts of a component type or of an object's components, and where it is.
    public void Show(string target)
    {
        GameObject go = Engine.Find(target);
        if (go != null) output.WriteLine(go.name + " active = " + go.activeInHierarchy + ", position = " + go.transform.position);
        // An object name lists all of its components; a type name shows only the first match,
        // which is on an active object when there is one, together with its position.
        foreach (Component c in Targets(target).Take(go != null ? int.MaxValue : 1))
        {
            if (c is Transform) continue;
            output.WriteLine(c.name + " <" + c.GetType().Name + ">" + (go == null ? " position = " + c.transform.position : ""));
            // Only public instance fields are listed, with values formatted by Describe.
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                output.WriteLine("  " + f.Name + " = " + Describe(f.GetValue(c)));
            }
            // The engine's own components show their public values (text, fill, volume, isOn...).
            for (Type t = c.GetType(); t.Assembly == typeof(Object).Assembly && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                // The loop climbs only through engine-assembly types, stopping at Component,
                // Behaviour or MonoBehaviour, so a project script shows fields but no properties.
                // DeclaredOnly lists each level's own properties once.
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    // Indexed properties are skipped because reading them needs an index.
                    if (p.GetIndexParameters().Length == 0) output.WriteLine("  " + p.Name + " = " + Describe(p.GetValue(c)));
                }
            }
        }
    }

    private static string Describe(object value)
    {
        switch (value)
        {
            case null: return "null";
            // Text is matched before the general Object case so that its text shows instead of its
            // name; any destroyed engine object shows as null.
            case Text t: return t.destroyed ? "null" : "\"" + t.text + "\"";
            case Object o: return o.destroyed ? "null" : o.name;
            case string s: return "\"" + s + "\"";
            case IDictionary d: return "{" + d.Count + " entries}";
            // A list with 15 elements shows the first 12, then ", ... (15)"; elements are
            // described recursively.
            case IList l: return "[" + string.Join(", ", l.Cast<object>().Take(12).Select(Describe)) + (l.Count > 12 ? ", ... (" + l.Count + ")" : "") + "]";
            case float f: return f.ToString(CultureInfo.InvariantCulture);
            default: return value.ToString();
        }
    }
}

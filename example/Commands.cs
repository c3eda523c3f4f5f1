// Typed input, one command a line, as a person plays: the host's part of input (touches, pointer events, keys).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static string Run(string line)
    {
        var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return "";
        try
        {
            switch (words[0])
            {
                case "tap": return Tap(Find(Rest(words, 1)));
                case "touch": Touch(new Vector3(F(words[1]), F(words[2]), F(words[3]))); return "";
                case "touchobj": Touch(Find(Rest(words, 1)).transform.position); return "";
                case "drag": { var p = Rest(words, 1).Split(" to ", 2); return Drag(Find(p[0].Trim()), Find(p[1].Trim())); }
                case "swipe": Swipe(new Vector2(F(words[1]), F(words[2])), new Vector2(F(words[3]), F(words[4]))); return "";
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); Host.Frame(); return "";
                case "wait": Host.Wait(F(words[1])); return "";
                case "show": return Show(words.Length > 1 ? Find(Rest(words, 1)) : null);
                default: return "unknown command: " + words[0] + "\n";
            }
        }
        catch (CommandError e) { return e.Message + "\n"; }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException) { return "malformed command: " + line.Trim() + "\n"; }
    }

    class CommandError : Exception { public CommandError(string m) : base(m) { } }
    static float F(string s) => float.Parse(s, Inv);
    static string Rest(string[] words, int from) => string.Join(" ", words.Skip(from));

    public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    // An active object by its name or by the end of its path ("Canvas/Menu/Trade").
    public static GameObject Find(string path)
    {
        var all = Host.AllObjects.Where(g => g.activeInHierarchy).ToList();
        var found = all.FirstOrDefault(g => PathOf(g.transform) == path)
            ?? all.FirstOrDefault(g => PathOf(g.transform).EndsWith("/" + path))
            ?? all.FirstOrDefault(g => g.name == path);
        if (found == null) throw new CommandError("no active object: " + path);
        return found;
    }

    static PointerEventData Pointer(GameObject target, Vector2 position) =>
        new PointerEventData(EventSystem.current) { position = position, pressPosition = position, pointerPress = target, pointerEnter = target, clickCount = 1 };

    // A UI object on the screen's canvas stands at its screen pixel; any other object stands in the world.
    static bool OnCanvas(GameObject go) => go.transform.root.GetComponent<Canvas>() != null;

    static Vector3 ScreenOf(GameObject go)
    {
        if (OnCanvas(go) || Camera.main == null) return go.transform.position;
        return Camera.main.WorldToScreenPoint(go.transform.position);
    }

    static bool OnScreen(Vector2 s) => s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;

    static string Tap(GameObject go)
    {
        // A player taps only what is on the screen; a world object is touched there, as on a device.
        var canvas = go.transform.root.GetComponent<Canvas>();
        bool ui = canvas != null;
        Vector3 s = ScreenOf(go);
        if (!OnScreen(s) || !ui && Camera.main != null && s.z <= 0) return "off the screen: " + PathOf(go.transform) + "\n";
        if (!ui)
        {
            Press(s, s);
            return "";
        }
        // A UI object is hit only through its own enabled Graphic, as Unity's raycaster does.
        var g = go.GetComponent<Graphic>();
        if (g != null && (!g.enabled || !g.raycastTarget)) return "not tappable: " + PathOf(go.transform) + "\n";
        var data = Pointer(go, s);
        EventSystem.pointerOverUI = true;
        Input.SetMouse(data.position, Input.GetMouseButton(0));
        // A collider on a canvas the camera sees (the lobby's buttons) is under a finger too: the frame's touch handling
        // (ClickLobyManager) sees the press on it before the button acts, as the panels behind it would keep the ray
        // on the UI once the button hides itself (this scene has no panel backdrops).
        bool seen = go.GetComponent<Collider>() != null && canvas.renderMode == RenderMode.ScreenSpaceCamera;
        if (seen)
        {
            Finger(data.position, TouchPhase.Began);
            Host.Frame();
            Finger(data.position, TouchPhase.Ended);
        }
        ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        go.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
        Host.Frame();
        if (go != null) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
        if (go != null) go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
        if (go != null) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
        if (seen) Input.SetTouches();
        Host.Frame();
        EventSystem.pointerOverUI = false;
        return "";
    }

    // A finger on the screen where the main camera sees the point: one frame down, one frame up.
    public static void Touch(Vector3 world)
    {
        var cam = Camera.main;
        if (cam == null) throw new CommandError("no main camera");
        Vector3 s = cam.WorldToScreenPoint(world);
        Press(new Vector2(s.x, s.y), new Vector2(s.x, s.y));
    }

    static void Swipe(Vector2 from, Vector2 to) => Press(from, to);

    // One finger on the screen at p, in that phase; the mouse follows it, pressed until it ends.
    static void Finger(Vector2 p, TouchPhase phase, Vector2 delta = default)
    {
        Input.SetTouches(new UnityEngine.Touch { position = p, deltaPosition = delta, phase = phase, tapCount = 1 });
        Input.SetMouse(p, phase != TouchPhase.Ended);
    }

    static void Press(Vector2 from, Vector2 to)
    {
        EventSystem.pointerOverUI = false;
        int steps = from == to ? 0 : 5;
        Finger(from, TouchPhase.Began);
        // Unity sends OnMouseDown/OnMouseUp to the collider under the pointer.
        GameObject pressed = Camera.main != null && Physics.Raycast(Camera.main.ScreenPointToRay(from), out RaycastHit hit) ? hit.collider.gameObject : null;
        if (pressed != null) pressed.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
        Host.Frame();
        Vector2 last = from;
        for (int i = 1; i <= steps; i++)
        {
            Vector2 p = Vector2.Lerp(from, to, i / (float)steps);
            Finger(p, TouchPhase.Moved, p - last);
            Host.Frame();
            last = p;
        }
        Finger(to, TouchPhase.Ended);
        if (pressed != null) pressed.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
        Host.Frame();
        Input.SetTouches();
        Host.Frame();
    }

    static string Drag(GameObject from, GameObject to)
    {
        if (!ExecuteEvents.CanHandleEvent<IBeginDragHandler>(from) && !ExecuteEvents.CanHandleEvent<IDragHandler>(from)
            && !ExecuteEvents.CanHandleEvent<IPointerDownHandler>(from))
        {
            Swipe(ScreenOf(from), ScreenOf(to));
            return "";
        }
        Vector2 a = ScreenOf(from), b = ScreenOf(to);
        var data = Pointer(from, a);
        data.pointerDrag = from;
        EventSystem.pointerOverUI = true;
        // The finger is on the screen too: touches and the mouse follow the drag.
        Finger(a, TouchPhase.Began);
        ExecuteEvents.Execute(from, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(from, data, ExecuteEvents.beginDragHandler);
        Host.Frame();
        for (int i = 1; i <= 5; i++)
        {
            Vector2 p = Vector2.Lerp(a, b, i / 5f);
            data.delta = p - data.position;
            data.position = p;
            data.dragging = true;
            Finger(p, TouchPhase.Moved, data.delta);
            if (from != null) ExecuteEvents.Execute(from, data, ExecuteEvents.dragHandler);
            Host.Frame();
        }
        Finger(b, TouchPhase.Ended);
        data.pointerEnter = to;
        if (from != null) ExecuteEvents.Execute(from, data, ExecuteEvents.pointerUpHandler);
        if (to != null) ExecuteEvents.Execute(to, data, ExecuteEvents.dropHandler);
        if (from != null) ExecuteEvents.Execute(from, data, ExecuteEvents.endDragHandler);
        Host.Frame();
        Input.SetTouches();
        EventSystem.pointerOverUI = false;
        return "";
    }

    // The visible texts, each with its object's path; for one object, its own texts and state.
    public static string Show(GameObject root)
    {
        var sb = new StringBuilder();
        var texts = root == null ? Host.AllObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Text>())
                                 : root.GetComponentsInChildren<Text>();
        foreach (var t in texts)
            if (t.enabled && t.color.a > 0.01f && !string.IsNullOrEmpty(t.text)) sb.Append(PathOf(t.transform)).Append(": ").Append(t.text.Replace("\n", " / ")).Append('\n');
        if (root != null)
        {
            sb.Append(PathOf(root.transform)).Append(" at ").Append(root.transform.position.ToString()).Append('\n');
            foreach (var s in root.GetComponentsInChildren<Slider>()) sb.Append(PathOf(s.transform)).Append(" value ").Append(s.value.ToString("0.##", Inv)).Append('\n');
            foreach (var i in root.GetComponentsInChildren<Image>()) if (i.enabled && i.sprite != null) sb.Append(PathOf(i.transform)).Append(" sprite ").Append(i.sprite.name).Append('\n');
            foreach (var r in root.GetComponentsInChildren<SpriteRenderer>()) if (r.enabled && r.sprite != null) sb.Append(PathOf(r.transform)).Append(" sprite ").Append(r.sprite.name).Append('\n');
        }
        return sb.ToString();
    }
}

// The device: hands the player's input lines to the game as the engine's input and event system do, between
// the frames the host runs, and prints what the top screen shows on request. One line an input:
//
//   wait <seconds>          run the frame loop
//   tap <path>              a tap on the object at the path (under "UICanvas", else from a scene root)
//   type <path> <text>      the text into the InputField at the path, then the end of editing
//   pick <path> <n>         the Dropdown's option n
//   touch <x> <y>           a finger down at the screen point (Input.touches, mousePosition, mouse button 0)
//   drag <x> <y>            the finger moved to the point
//   release                 the finger lifted
//   back                    the device's back key
//   offline, online         the device's network off or on (Application.internetReachability)
//   background <seconds>    the app to the background (OnApplicationPause), the seconds run, then back
//   show [path]             the texts the top screen (or the object at the path) shows, by their path in it
//
// wait and background take their seconds, show none, the others one frame each; a path with no active object
// there prints one line and the run goes on. As the event system gives a tap to what is drawn on top, tap, type
// and pick reach only the top screen (GameController.PeekScreen) and what the canvas draws above it, and the
// scene's own objects (the map's levels) only while no popup is over the full screen; one beneath prints one
// line (tap <path>: under <top screen>) and nothing else happens.
// As the engine's event system does, a control's handler that throws is logged and the run goes on; each error
// and exception the game logs is printed to standard error, a line each, as the player's log has it.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Device
{
    readonly TextReader input;
    float waitUntil;
    bool inBackground;

    public Device(TextReader input)
    {
        this.input = input;
    }

    // Applies the input due before the next frame: false once the input has ended and the seconds have run.
    public bool Next(float seconds)
    {
        Touch[] touches = Input.touches;
        if (touches.Length > 0 && touches[0].phase == TouchPhase.Ended) Input.touches = new Touch[0];
        else if (touches.Length > 0) touches[0].phase = TouchPhase.Stationary;
        if (Time.unscaledTime < waitUntil - EngineLoop.FrameTime * 0.5f) return true;
        if (inBackground) { inBackground = false; EngineLoop.Pause(false); }
        string line;
        while (input != null && (line = input.ReadLine()) != null)
        {
            if (line.Trim().Length > 0 && Handle(line.Trim())) return true;
        }
        return Time.unscaledTime < seconds;
    }

    // One input line: true when it takes the frame that comes next.
    bool Handle(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        float x = 0f, y = 0f;
        bool point = words.Length == 3 && Number(words[1], out x) && Number(words[2], out y);
        switch (words[0])
        {
            case "wait":
            case "background":
                if (words.Length != 2 || !Number(words[1], out float seconds)) break;
                waitUntil = Time.unscaledTime + seconds;
                if (words[0] == "background") { inBackground = true; EngineLoop.Pause(true); return true; }
                return seconds >= EngineLoop.FrameTime * 0.5f;
            case "offline":
            case "online":
                if (words.Length != 1) break;
                Application.internetReachability = words[0] == "online" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                return true;
            case "show":
                Show(rest, line);
                return false;
            case "tap":
                GameObject target = At(rest, line);
                if (target != null && !Under(target, "tap " + rest)) Tap(target, rest);
                return target != null;
            case "type":
                // The path is the longest run of words that names an object; the text is what follows.
                for (int n = words.Length; n > 1; n--)
                {
                    string fieldPath = string.Join(" ", words, 1, n - 1);
                    GameObject go = Find(fieldPath);
                    if (go == null) continue;
                    if (Under(go, "type " + fieldPath)) return true;
                    InputField field = Control<InputField>(go, line);
                    if (field == null) return false;
                    field.text = string.Join(" ", words, n, words.Length - n);
                    Send(() => field.onEndEdit.Invoke(field.text));
                    return true;
                }
                At(words.Length > 1 ? words[1] : "", line);
                return false;
            case "pick":
                if (words.Length < 3 || !int.TryParse(words[words.Length - 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int option)) break;
                string listPath = rest.Substring(0, rest.LastIndexOf(' '));
                GameObject list = At(listPath, line);
                if (list != null && Under(list, "pick " + listPath)) return true;
                Dropdown dropdown = list != null ? Control<Dropdown>(list, line) : null;
                if (dropdown != null) Send(() => dropdown.value = option);
                return dropdown != null;
            case "touch":
                if (!point) break;
                Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(x, y), phase = TouchPhase.Began } };
                Input.MouseButtons.Add(0);
                Input.mousePosition = new Vector2(x, y);
                return true;
            case "drag":
            case "release":
                if (Input.touches.Length == 0) { Say(line + ": no finger is down"); return false; }
                if (words[0] == "drag" && !point) break;
                Touch[] finger = Input.touches;
                finger[0].phase = words[0] == "drag" ? TouchPhase.Moved : TouchPhase.Ended;
                if (words[0] == "release") Input.MouseButtons.Remove(0);
                else Input.mousePosition = finger[0].position = new Vector2(x, y);
                return true;
            case "back":
                Input.KeysDown.Add(KeyCode.Escape);
                return true;
        }
        Say(line + ": not an input line (wait, tap, type, pick, touch, drag, release, back, offline, online, background, show)");
        return false;
    }

    // The active object at the path, under the UI canvas or else from a scene root; null, said, when none.
    static GameObject At(string path, string line)
    {
        GameObject go = Find(path);
        if (go == null) Say(line + ": no active object at " + path);
        return go;
    }

    // True, said, when the object is beneath the top screen: on a screen under it on the canvas, before it in the screen
    // it is nested in (the star tournament's help on its booster screen), or out in the scene while a popup is over the
    // full screen.
    static bool Under(GameObject go, string what)
    {
        GameController game = GameController.instance;
        GameObject top = game != null ? game.PeekScreen() : null;
        if (top == null) return false;
        Transform canvas = game.UICanvas.transform, layer = go.transform;
        while (layer.parent != null && layer.parent != canvas) layer = layer.parent;
        Canvas own = layer.GetComponent<Canvas>();
        bool onTop = layer.parent == null ? game.GameWindowStack.Count == 1
            : own != null && own.overrideSorting && own.sortingOrder > 0 || !DrawnBefore(go.transform, top.transform);
        if (!onTop) Say(what + ": under " + top.name);
        return !onTop;
    }

    // A parent draws its children in order (a nested canvas sorted above them last): true when the object is in a
    // branch that comes before the top screen's where the two branches meet.
    static bool DrawnBefore(Transform go, Transform top)
    {
        for (Transform t = top; t.parent != null; t = t.parent)
            for (Transform d = go; d != null; d = d.parent)
            {
                if (d == t) return false;
                if (d.parent == t.parent) return Index(d) < Index(t);
            }
        return false;
    }

    static int Index(Transform t)
    {
        int i = 0;
        while (t.parent.GetChild(i) != t) i++;
        return i;
    }

    static GameObject Find(string path)
    {
        return path.Length == 0 ? null : GameObject.Find("/UICanvas/" + path) ?? GameObject.Find("/" + path);
    }

    static T Control<T>(GameObject go, string line) where T : Selectable
    {
        T control = go.GetComponent<T>();
        if (control != null && control.IsInteractable()) return control;
        Say(line + ": no interactable " + typeof(T).Name + " there");
        return null;
    }

    // As the event system does on a finger's down and up over the object: the pointer down goes to the nearest
    // handler up from it, and the click to the nearest click handler when that is the object pressed.
    static void Tap(GameObject target, string path)
    {
        Input.mousePosition = target.transform.position;
        PointerEventData data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        GameObject click = Handler<IPointerClickHandler>(target);
        GameObject press = Handler<IPointerDownHandler>(target) ?? click;
        if (press == null) { Say("tap " + path + ": nothing there takes a tap"); return; }
        foreach (IPointerDownHandler h in press.GetComponents<IPointerDownHandler>())
            if (Enabled(h)) Send(() => h.OnPointerDown(data));
        if (press != click) return;
        Selectable control = click.GetComponent<Selectable>();
        if (control != null && !control.IsInteractable()) Say("tap " + path + ": not interactable");
        foreach (IPointerClickHandler h in click.GetComponents<IPointerClickHandler>())
            if (Enabled(h)) Send(() => h.OnPointerClick(data));
    }

    // A handler the event system calls: what it throws is logged and the input goes on.
    static void Send(Action handler)
    {
        try { handler(); }
        catch (Exception e) { EngineLoop.Log(e); }
    }

    // The player's log: an error or exception the game logs, with its first stack line, on standard error.
    public static void Print(string message, string stackTrace, LogType type)
    {
        if (type == LogType.Log) return;
        string at = Array.Find(stackTrace.Split('\n'), s => s.Trim().Length > 0);
        Console.Error.WriteLine(Time.unscaledTime.ToString("F2", CultureInfo.InvariantCulture).PadLeft(7) + " s  " + type + ": "
            + message.Replace("\n", "\\n") + (at != null ? " (" + at.Trim() + ")" : ""));
    }

    static GameObject Handler<T>(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
            foreach (T h in t.GetComponents<T>())
                if (Enabled(h)) return t.gameObject;
        return null;
    }

    static bool Enabled(object handler)
    {
        return !(handler is Behaviour b) || b.isActiveAndEnabled;
    }

    // The active Texts (and text meshes) under the top screen or the object at the path, each by its path from it.
    static void Show(string path, string line)
    {
        GameObject top = path.Length > 0 ? At(path, line) : GameController.instance != null ? GameController.instance.PeekScreen() : null;
        if (top == null) { if (path.Length == 0) Say("show: no screen"); return; }
        Say("show: " + top.name);
        foreach (Component c in top.GetComponentsInChildren<Component>())
        {
            string text = c is Text t && t.isActiveAndEnabled ? t.text : c is TextMesh m ? m.text : null;
            if (!string.IsNullOrEmpty(text))
                Console.WriteLine("           " + Path(c.transform, top.transform) + ": " + text.Replace("\n", "\\n"));
        }
    }

    static string Path(Transform t, Transform root)
    {
        if (t == root) return ".";
        string path = t.name;
        for (t = t.parent; t != root && t != null; t = t.parent)
            path = t.name + "/" + path;
        return path;
    }

    static bool Number(string word, out float value)
    {
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    static void Say(string what)
    {
        Console.WriteLine(Time.unscaledTime.ToString("F2", CultureInfo.InvariantCulture).PadLeft(7) + " s  " + what);
    }
}

// Stand-in for the iTween animation library (global class iTween): the calls the game makes (MoveTo, MoveFrom,
// ScaleTo, ScaleFrom, RotateTo, ColorTo, ColorFrom, FadeTo, ValueTo, ShakeScale, Stop, Hash). As in iTween, each
// tween is an iTween component added to the GameObject it moves; it runs in that component's Update on the
// engine's clock: it waits its "delay", moves from the current value to the target over "time" (or at "speed")
// with its "easetype", sets the end value and calls its "oncomplete"; "looptype" loop starts it again. Hash keys
// are read without regard to case; ints and doubles count as floats. A newer tween of the same kind replaces a
// running one on the same object. Callbacks are messages sent to "on...target" (default: the tweened object).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only eight of iTween's ease types; a name of another one iTween offers, such as a bounce or
    /// elastic ease, makes Enum.Parse throw in RetrieveArgs here.
    /// </summary>
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInQuint, easeOutExpo, easeOutBack, easeInOutBack }

    /// <summary>
    /// iTween also has pingPong; here a "looptype" of "pingPong" fails to parse instead of running
    /// back and forth.
    /// </summary>
    public enum LoopType { none, loop }

    // The tween's "name" argument.
    public string _name;

    static readonly System.Random shakeRandom = new System.Random();

    Hashtable tweenArguments;
    string type, method;
    float time, delay, delayLeft, runningTime, percentage;
    EaseType easeType;
    LoopType loopType;
    bool isLocal, ignoreTimeScale, isRunning, restartAsLoop, disposed;
    Vector3[] vector3s;
    Vector2[] vector2s;
    float[] floats;
    Color[] colorsFrom, colorsTo;
    Material[] colorMaterials;
    string namedColorValue;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashTable = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2) hashTable.Add(args[i], args[i + 1]);
        return hashTable;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        args["type"] = "move";
        args["method"] = "to";
        Launch(target, args);
    }

    // Puts the object at the given place now and moves it back to where it was.
    public static void MoveFrom(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        bool local = args.Contains("islocal") && (bool)args["islocal"];
        Vector3 original = local ? target.transform.localPosition : target.transform.position;
        Vector3 from = original;
        if (args.Contains("position")) from = args["position"] is Transform tr ? tr.position : (Vector3)args["position"];
        else ReadAxes(ref from, args);
        if (local) target.transform.localPosition = from; else target.transform.position = from;
        args["position"] = original;
        args["type"] = "move";
        args["method"] = "to";
        Launch(target, args);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        args["type"] = "scale";
        args["method"] = "to";
        Launch(target, args);
    }

    // Gives the object the given scale now and scales it back to what it was.
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        Vector3 original = target.transform.localScale;
        Vector3 from = original;
        if (args.Contains("scale")) from = args["scale"] is Transform tr ? tr.localScale : (Vector3)args["scale"];
        else ReadAxes(ref from, args);
        target.transform.localScale = from;
        args["scale"] = original;
        args["type"] = "scale";
        args["method"] = "to";
        Launch(target, args);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        args["type"] = "rotate";
        args["method"] = "to";
        Launch(target, args);
    }

    // Tweens the colour of the object's renderer materials ("namedcolorvalue", default _Color) to "color" or to
    // the given "r", "g", "b", "a"; children too unless "includechildren" is false.
    public static void ColorTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("includechildren") || (bool)args["includechildren"])
        {
            foreach (Transform child in target.transform)
            {
                Hashtable argsCopy = (Hashtable)args.Clone();
                argsCopy["ischild"] = true;
                ColorTo(child.gameObject, argsCopy);
            }
        }
        args["type"] = "color";
        args["method"] = "to";
        Launch(target, args);
    }

    // Gives the object the given colour now and tweens it back to the colour it had.
    public static void ColorFrom(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("includechildren") || (bool)args["includechildren"])
        {
            foreach (Transform child in target.transform)
            {
                Hashtable argsCopy = (Hashtable)args.Clone();
                argsCopy["ischild"] = true;
                ColorFrom(child.gameObject, argsCopy);
            }
        }
        string named = args.Contains("namedcolorvalue") ? (string)args["namedcolorvalue"] : "_Color";
        Renderer renderer = target.GetComponent<Renderer>();
        if (renderer != null)
        {
            Color original = renderer.material.GetColor(named);
            renderer.material.SetColor(named, TargetColor(original, args));
            args["color"] = original;
        }
        args["type"] = "color";
        args["method"] = "to";
        Launch(target, args);
    }

    // ColorTo of the alpha alone, to "alpha" or "amount".
    public static void FadeTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (args.Contains("amount")) args["a"] = args["amount"];
        else if (args.Contains("alpha")) args["a"] = args["alpha"];
        ColorTo(target, args);
    }

    // Tweens a value from "from" to "to" (float, Vector2, Vector3 or Color) and sends it each frame to the
    // "onupdate" method.
    public static void ValueTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
            return;
        }
        args["type"] = "value";
        object from = args["from"];
        if (from is Vector2) args["method"] = "vector2";
        else if (from is Color) args["method"] = "color";
        else if (from is Vector3) args["method"] = "vector3";
        else if (from is float) args["method"] = "float";
        else
        {
            // A Rect "from", which iTween's ValueTo also tweens, gets this error here and no tween
            // starts.
            Debug.LogError("iTween Error: ValueTo() only works with interpolating Vector3s, Vector2s, floats and Colors!");
            return;
        }
        if (!args.Contains("easetype")) args["easetype"] = EaseType.linear;
        Launch(target, args);
    }

    // Shakes the scale by up to "amount" (or "x", "y", "z"), less and less over the time, ending at the scale it had.
    public static void ShakeScale(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        args["type"] = "shake";
        args["method"] = "scale";
        Launch(target, args);
    }

    // Stops every iTween on the object where it stands.
    public static void Stop(GameObject target)
    {
        foreach (iTween item in target.GetComponents<iTween>()) item.Dispose();
    }

    static void Launch(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.RetrieveArgs(args);
    }

    static Hashtable CleanArgs(Hashtable args)
    {
        Hashtable unified = new Hashtable(args.Count);
        foreach (DictionaryEntry item in args)
        {
            object value = item.Value;
            if (value is int i) value = (float)i;
            else if (value is double d) value = (float)d;
            unified[item.Key.ToString().ToLower()] = value;
        }
        return unified;
    }

    void RetrieveArgs(Hashtable args)
    {
        tweenArguments = args;
        type = (string)args["type"];
        method = (string)args["method"];
        time = args.Contains("time") ? (float)args["time"] : 1f;
        delay = args.Contains("delay") ? (float)args["delay"] : 0f;
        delayLeft = delay;
        if (args.Contains("easetype"))
            easeType = args["easetype"] is EaseType e ? e : (EaseType)Enum.Parse(typeof(EaseType), (string)args["easetype"], true);
        else
            easeType = type == "shake" ? EaseType.linear : EaseType.easeOutExpo;
        if (args.Contains("looptype"))
            loopType = args["looptype"] is LoopType l ? l : (LoopType)Enum.Parse(typeof(LoopType), (string)args["looptype"], true);
        isLocal = args.Contains("islocal") && (bool)args["islocal"];
        ignoreTimeScale = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
        namedColorValue = args.Contains("namedcolorvalue") ? (string)args["namedcolorvalue"] : "_Color";
        if (args.Contains("name")) _name = (string)args["name"];
    }

    void Update()
    {
        if (disposed || tweenArguments == null) return;
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!isRunning)
        {
            delayLeft -= dt;
            if (delayLeft > 0f) return;
            TweenStart();
            return;
        }
        runningTime += dt;
        percentage = time > 0f ? runningTime / time : 1f;
        if (percentage >= 1f) { TweenComplete(); return; }
        Apply();
        CallBack("onupdate");
    }

    void TweenStart()
    {
        CallBack("onstart");
        if (disposed) return;
        if (!restartAsLoop)
        {
            ConflictCheck();
            if (disposed) return;
            GenerateTargets();
        }
        runningTime = 0f;
        percentage = 0f;
        isRunning = true;
    }

    void TweenComplete()
    {
        isRunning = false;
        percentage = 1f;
        Apply();
        if (type == "value") CallBack("onupdate");
        if (loopType == LoopType.none) Dispose();
        else
        {
            percentage = 0f;
            runningTime = 0f;
            Apply();
            restartAsLoop = true;
            delayLeft = delay;
        }
        CallBack("oncomplete");
    }

    // A newer tween of the same kind replaces a running one; an identical one leaves it running and goes.
    void ConflictCheck()
    {
        foreach (iTween item in GetComponents<iTween>())
        {
            if (item == this || item.disposed || item.tweenArguments == null) continue;
            if (item.type == "value") return;
            if (!item.isRunning || item.type != type) continue;
            if (item.method != method) return;
            if (item.tweenArguments.Count != tweenArguments.Count) { item.Dispose(); return; }
            foreach (DictionaryEntry prop in tweenArguments)
            {
                if (!item.tweenArguments.Contains(prop.Key) || (!Equals(item.tweenArguments[prop.Key], prop.Value) && (string)prop.Key != "id"))
                {
                    item.Dispose();
                    return;
                }
            }
            Dispose();
        }
    }

    void GenerateTargets()
    {
        Hashtable args = tweenArguments;
        switch (type)
        {
            case "move":
                {
                    Vector3 start = isLocal ? transform.localPosition : transform.position;
                    Vector3 end = start;
                    // Only "position" or "x", "y", "z" set the end here; iTween's "path",
                    // "looktarget" and "orienttopath" arguments have no effect in this stub.
                    if (args.Contains("position")) end = args["position"] is Transform tr ? tr.position : (Vector3)args["position"];
                    else ReadAxes(ref end, args);
                    vector3s = new[] { start, end, start };
                    if (args.Contains("speed")) time = Vector3.Distance(start, end) / (float)args["speed"];
                    break;
                }
            case "scale":
                {
                    Vector3 start = transform.localScale;
                    Vector3 end = start;
                    if (args.Contains("scale")) end = args["scale"] is Transform tr ? tr.localScale : (Vector3)args["scale"];
                    else ReadAxes(ref end, args);
                    vector3s = new[] { start, end, start };
                    if (args.Contains("speed")) time = Vector3.Distance(start, end) / (float)args["speed"];
                    break;
                }
            case "rotate":
                {
                    Vector3 start = isLocal ? transform.localEulerAngles : transform.eulerAngles;
                    Vector3 end = start;
                    if (args.Contains("rotation")) end = args["rotation"] is Transform tr ? tr.eulerAngles : (Vector3)args["rotation"];
                    else ReadAxes(ref end, args);
                    end = new Vector3(Clerp(start.x, end.x, 1f), Clerp(start.y, end.y, 1f), Clerp(start.z, end.z, 1f));
                    vector3s = new[] { start, end, start };
                    if (args.Contains("speed")) time = Vector3.Distance(start, end) / (float)args["speed"];
                    break;
                }
            case "color":
                {
                    Renderer renderer = GetComponent<Renderer>();
                    // Only a Renderer's materials are coloured, unlike iTween, which also tweens
                    // the colour of a Light or GUI text and texture; an object with none of these
                    // gets an empty tween here.
                    colorMaterials = renderer != null ? renderer.materials : new Material[0];
                    colorsFrom = new Color[colorMaterials.Length];
                    colorsTo = new Color[colorMaterials.Length];
                    for (int i = 0; i < colorMaterials.Length; i++)
                    {
                        colorsFrom[i] = colorMaterials[i].GetColor(namedColorValue);
                        colorsTo[i] = TargetColor(colorsFrom[i], args);
                    }
                    break;
                }
            case "value":
                switch (method)
                {
                    case "float": floats = new[] { (float)args["from"], (float)args["to"], 0f }; break;
                    case "vector2": vector2s = new[] { (Vector2)args["from"], (Vector2)args["to"], Vector2.zero }; break;
                    case "vector3": vector3s = new[] { (Vector3)args["from"], (Vector3)args["to"], Vector3.zero }; break;
                    case "color": colorsFrom = new[] { (Color)args["from"] }; colorsTo = new[] { (Color)args["to"] }; break;
                }
                if (args.Contains("speed"))
                {
                    float distance = method == "float" ? Math.Abs(floats[1] - floats[0])
                        : method == "vector2" ? Vector2.Distance(vector2s[0], vector2s[1])
                        : method == "vector3" ? Vector3.Distance(vector3s[0], vector3s[1]) : 0f;
                    time = distance / (float)args["speed"];
                }
                break;
            case "shake":
                {
                    Vector3 amount = Vector3.zero;
                    if (args.Contains("amount")) amount = (Vector3)args["amount"];
                    else ReadAxes(ref amount, args);
                    vector3s = new[] { transform.localScale, amount, Vector3.zero };
                    break;
                }
        }
    }

    void Apply()
    {
        switch (type)
        {
            case "move":
                {
                    Vector3 v = Ease(vector3s[0], vector3s[1]);
                    if (isLocal) transform.localPosition = v; else transform.position = v;
                    break;
                }
            case "scale":
                transform.localScale = Ease(vector3s[0], vector3s[1]);
                break;
            case "rotate":
                {
                    Quaternion q = Quaternion.Euler(Ease(vector3s[0], vector3s[1]));
                    if (isLocal) transform.localRotation = q; else transform.rotation = q;
                    break;
                }
            case "color":
                for (int i = 0; i < colorMaterials.Length; i++)
                    colorMaterials[i].SetColor(namedColorValue, Ease(colorsFrom[i], colorsTo[i]));
                break;
            case "value":
                switch (method)
                {
                    case "float": tweenArguments["onupdateparams"] = Ease(floats[0], floats[1]); break;
                    case "vector2": tweenArguments["onupdateparams"] = new Vector2(Ease(vector2s[0].x, vector2s[1].x), Ease(vector2s[0].y, vector2s[1].y)); break;
                    case "vector3": tweenArguments["onupdateparams"] = Ease(vector3s[0], vector3s[1]); break;
                    case "color": tweenArguments["onupdateparams"] = Ease(colorsFrom[0], colorsTo[0]); break;
                }
                break;
            case "shake":
                {
                    transform.localScale = vector3s[0];
                    if (percentage == 0f) { transform.localScale += vector3s[1]; break; }
                    float diminish = 1f - percentage;
                    Vector3 a = vector3s[1] * diminish;
                    transform.localScale += new Vector3(RandomIn(a.x), RandomIn(a.y), RandomIn(a.z));
                    break;
                }
        }
    }

    void CallBack(string callbackType)
    {
        if (!tweenArguments.Contains(callbackType) || tweenArguments.Contains("ischild")) return;
        GameObject target = tweenArguments.Contains(callbackType + "target") ? (GameObject)tweenArguments[callbackType + "target"] : gameObject;
        if (tweenArguments[callbackType] is string name)
            target.SendMessage(name, tweenArguments[callbackType + "params"], SendMessageOptions.DontRequireReceiver);
        else
        {
            Debug.LogError("iTween Error: Callback method references must be passed as a String!");
            Destroy(this);
        }
    }

    void Dispose()
    {
        isRunning = false;
        disposed = true;
        Destroy(this);
    }

    static void ReadAxes(ref Vector3 v, Hashtable args)
    {
        if (args.Contains("x")) v.x = (float)args["x"];
        if (args.Contains("y")) v.y = (float)args["y"];
        if (args.Contains("z")) v.z = (float)args["z"];
    }

    static Color TargetColor(Color current, Hashtable args)
    {
        if (args.Contains("color")) return (Color)args["color"];
        Color c = current;
        if (args.Contains("r")) c.r = (float)args["r"];
        if (args.Contains("g")) c.g = (float)args["g"];
        if (args.Contains("b")) c.b = (float)args["b"];
        if (args.Contains("a")) c.a = (float)args["a"];
        return c;
    }

    static float RandomIn(float a)
    {
        return (float)(shakeRandom.NextDouble() * 2.0 - 1.0) * a;
    }

    // The end angle the short way round (one turn at most), as iTween picks rotation targets.
    static float Clerp(float start, float end, float value)
    {
        const float min = 0f, max = 360f;
        float half = Math.Abs((max - min) * 0.5f);
        if (end - start < -half) return start + (max - start + end) * value;
        if (end - start > half) return start - (max - end + start) * value;
        return start + (end - start) * value;
    }

    Vector3 Ease(Vector3 a, Vector3 b) { return new Vector3(Ease(a.x, b.x), Ease(a.y, b.y), Ease(a.z, b.z)); }
    Color Ease(Color a, Color b) { return new Color(Ease(a.r, b.r), Ease(a.g, b.g), Ease(a.b, b.b), Ease(a.a, b.a)); }

    float Ease(float start, float end)
    {
        float v = percentage;
        float f;
        const float s = 1.70158f;
        switch (easeType)
        {
            case EaseType.easeInQuad: f = v * v; break;
            case EaseType.easeOutQuad: f = -v * (v - 2f); break;
            case EaseType.easeInOutQuad: f = v < 0.5f ? 2f * v * v : -2f * v * v + 4f * v - 1f; break;
            case EaseType.easeInQuint: f = v * v * v * v * v; break;
            case EaseType.easeOutExpo: f = v >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * v); break;
            case EaseType.easeOutBack: { float u = v - 1f; f = u * u * ((s + 1f) * u + s) + 1f; break; }
            case EaseType.easeInOutBack:
                {
                    float k = s * 1.525f, u = v * 2f;
                    if (u < 1f) f = 0.5f * (u * u * ((k + 1f) * u - k));
                    else { u -= 2f; f = 0.5f * (u * u * ((k + 1f) * u + k) + 2f); }
                    break;
                }
            default: f = v; break;
        }
        return start + (end - start) * f;
    }
}

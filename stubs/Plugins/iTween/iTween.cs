// Stand-in for the iTween plug-in: MoveTo, MoveFrom, ScaleTo and ValueTo tweens, each an iTween
// component on the target that moves its value from the start to the end over the engine's frames
// (Update, Time.deltaTime) and then calls back "onupdate" and "oncomplete", given as delegates or
// as method names sent to the target. A "path" is followed node by node in straight lines.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeOutCubic,
        easeOutQuart,
        easeOutQuint,
        easeInSine,
        easeOutSine,
        easeInOutSine,
        easeOutExpo,
        linear,
        easeOutBack,
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong,
    }

    enum Kind { Move, Scale, Value }

    Kind kind;
    Hashtable args;
    bool isLocal;
    float time = 1f;
    float delay;
    float speed = -1f;
    EaseType easeType = EaseType.easeOutExpo;
    LoopType loopType = LoopType.none;
    object from;
    object to;
    Vector3[] path;
    bool started;
    bool reverse;
    float runningTime;
    bool stopped;

    /// <summary>Builds the argument table from name, value pairs; names are not case-sensitive.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable(args.Length / 2);
        // An odd number of arguments throws IndexOutOfRangeException on the last name in this
        // stub. iTween logs an error and returns null instead.
        for (int i = 0; i < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move, false);
    }

    /// <summary>Puts the target at the given position at once and moves it back to where it was.</summary>
    public static void MoveFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move, true);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale, false);
    }

    /// <summary>Tweens a float, Vector2, Vector3 or Color from "from" to "to", handing each value to "onupdate".</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Value, false);
    }

    /// <summary>Stops every tween running on the target, without calling their callbacks.</summary>
    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>())
        {
            tween.Dispose();
        }
    }

    /// <summary>How many tweens are still running on the target.</summary>
    public static int Count(GameObject target)
    {
        int count = 0;
        foreach (var tween in target.GetComponents<iTween>())
        {
            if (!tween.stopped)
            {
                count++;
            }
        }
        return count;
    }

    static void Launch(GameObject target, Hashtable args, Kind kind, bool fromGiven)
    {
        var clean = new Hashtable();
        foreach (DictionaryEntry entry in args)
        {
            clean[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
        }
        // Tweens already on the target keep running beside the new one in this stub. iTween stops
        // an older tween of the same type that would conflict with it.
        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = clean;
        tween.isLocal = clean.Contains("islocal") && (bool)clean["islocal"];
        if (clean.Contains("time")) tween.time = ToFloat(clean["time"]);
        if (clean.Contains("delay")) tween.delay = ToFloat(clean["delay"]);
        if (clean.Contains("speed")) tween.speed = ToFloat(clean["speed"]);
        if (clean.Contains("easetype"))
        {
            var ease = clean["easetype"];
            tween.easeType = ease is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true) : (EaseType)ease;
        }
        if (clean.Contains("looptype"))
        {
            var loop = clean["looptype"];
            tween.loopType = loop is string ? (LoopType)Enum.Parse(typeof(LoopType), (string)loop, true) : (LoopType)loop;
        }
        if (kind == Kind.Move && fromGiven)
        {
            var current = tween.isLocal ? target.transform.localPosition : target.transform.position;
            tween.SetPosition(tween.Target(current, "position"));
            clean["position"] = current;
            clean.Remove("x");
            clean.Remove("y");
            clean.Remove("z");
        }
    }

    void Update()
    {
        if (stopped)
        {
            return;
        }
        if (!started)
        {
            if (delay > 0f)
            {
                delay -= Time.deltaTime;
                if (delay > 0f)
                {
                    return;
                }
            }
            // Only "onupdate" and "oncomplete" are ever called in this stub; iTween also calls
            // "onstart" when a tween begins.
            Begin();
            started = true;
        }
        // Scaled frame time is always used in this stub. iTween can also run on real time when
        // "ignoretimescale" is given.
        runningTime += Time.deltaTime;
        if (runningTime < time)
        {
            Apply(Ease(easeType, runningTime / time));
            return;
        }
        Apply(1f);
        Callback("oncomplete", null);
        if (stopped)
        {
            return;
        }
        if (loopType == LoopType.none)
        {
            Dispose();
            return;
        }
        runningTime = 0f;
        if (loopType == LoopType.pingPong)
        {
            var swap = from;
            from = to;
            to = swap;
            reverse = !reverse;
        }
    }

    void Begin()
    {
        switch (kind)
        {
            case Kind.Move:
                var position = isLocal ? transform.localPosition : transform.position;
                from = position;
                if (args.Contains("path"))
                {
                    var nodes = (Vector3[])args["path"];
                    path = new Vector3[nodes.Length + 1];
                    path[0] = position;
                    Array.Copy(nodes, 0, path, 1, nodes.Length);
                    to = nodes[nodes.Length - 1];
                }
                else
                {
                    to = Target(position, "position");
                }
                break;
            case Kind.Scale:
                from = transform.localScale;
                to = Target(transform.localScale, "scale");
                break;
            default:
                from = args["from"];
                to = args["to"];
                break;
        }
        if (speed > 0f)
        {
            time = Distance(from, to) / speed;
        }
    }

    Vector3 Target(Vector3 current, string key)
    {
        var target = args.Contains(key) ? (Vector3)args[key] : current;
        if (args.Contains("x")) target.x = ToFloat(args["x"]);
        if (args.Contains("y")) target.y = ToFloat(args["y"]);
        if (args.Contains("z")) target.z = ToFloat(args["z"]);
        return target;
    }

    void Apply(float t)
    {
        switch (kind)
        {
            case Kind.Move:
                SetPosition(path == null ? (Vector3)Lerp(from, to, t) : AlongPath(reverse ? 1f - t : t));
                break;
            case Kind.Scale:
                transform.localScale = (Vector3)Lerp(from, to, t);
                break;
            default:
                Callback("onupdate", Lerp(from, to, t));
                return;
        }
        Callback("onupdate", null);
    }

    void SetPosition(Vector3 position)
    {
        if (isLocal)
        {
            transform.localPosition = position;
        }
        else
        {
            transform.position = position;
        }
    }

    Vector3 AlongPath(float t)
    {
        // A path is followed in straight segments between nodes in this stub, while iTween moves
        // along a curve through the nodes.
        float total = 0f;
        for (int i = 1; i < path.Length; i++)
        {
            total += Distance(path[i - 1], path[i]);
        }
        float wanted = total * t;
        for (int i = 1; i < path.Length; i++)
        {
            float length = Distance(path[i - 1], path[i]);
            if (wanted <= length || i == path.Length - 1)
            {
                return (Vector3)Lerp(path[i - 1], path[i], length > 0f ? Math.Min(wanted / length, 1f) : 1f);
            }
            wanted -= length;
        }
        return path[path.Length - 1];
    }

    void Callback(string key, object value)
    {
        if (!args.Contains(key))
        {
            return;
        }
        if (value == null && args.Contains(key + "params"))
        {
            value = args[key + "params"];
        }
        var callback = args[key];
        var name = callback as string;
        if (name != null)
        {
            var receiver = args.Contains(key + "target") ? (GameObject)args[key + "target"] : gameObject;
            receiver.SendMessage(name, value, SendMessageOptions.DontRequireReceiver);
            return;
        }
        var action = callback as Delegate;
        if (action != null)
        {
            action.DynamicInvoke(action.Method.GetParameters().Length == 0 ? new object[0] : new[] { value });
        }
    }

    void Dispose()
    {
        stopped = true;
        Destroy(this);
    }

    static float ToFloat(object value)
    {
        return Convert.ToSingle(value);
    }

    static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return -t * (t - 2f);
            case EaseType.easeOutCubic: t -= 1f; return t * t * t + 1f;
            case EaseType.easeOutQuart: t -= 1f; return -(t * t * t * t - 1f);
            case EaseType.easeOutQuint: t -= 1f; return t * t * t * t * t + 1f;
            case EaseType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
            case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            case EaseType.easeInOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
            case EaseType.easeOutExpo: return 1f - (float)Math.Pow(2, -10 * t);
            case EaseType.easeOutBack: const float s = 1.70158f; t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
            default: return t;
        }
    }

    /// <summary>start + (end - start) * t, not clamped, so easeOutBack may pass the end.</summary>
    static object Lerp(object start, object end, float t)
    {
        if (start is Vector3)
        {
            Vector3 a = (Vector3)start, b = (Vector3)end;
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
        if (start is Vector2)
        {
            Vector2 a = (Vector2)start, b = (Vector2)end;
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }
        if (start is Color)
        {
            Color a = (Color)start, b = (Color)end;
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
        float from = ToFloat(start), to = ToFloat(end);
        return from + (to - from) * t;
    }

    static float Distance(object start, object end)
    {
        if (start is Vector3)
        {
            Vector3 a = (Vector3)start, b = (Vector3)end;
            return (float)Math.Sqrt((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y) + (b.z - a.z) * (b.z - a.z));
        }
        if (start is Vector2)
        {
            Vector2 a = (Vector2)start, b = (Vector2)end;
            return (float)Math.Sqrt((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y));
        }
        if (start is Color)
        {
            Color a = (Color)start, b = (Color)end;
            return Math.Abs(b.r - a.r) + Math.Abs(b.g - a.g) + Math.Abs(b.b - a.b) + Math.Abs(b.a - a.a);
        }
        return Math.Abs(ToFloat(end) - ToFloat(start));
    }
}

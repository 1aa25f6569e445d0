// The host that does the engine's part: sets the engine stand-in up, runs frames and turns input lines into the engine's events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Keeps what the last report saw (label texts, popup and object visibility, character places, and
/// how many agent calls and log lines it has already printed), so that each report prints only what
/// changed since the one before. Start clears all of it.
/// </summary>
public static class GameHost
{
    /// <summary>
    /// Layer number of interface objects. It must match SceneBuilder.UI: Tap uses it to tell
    /// widgets, which get NGUI messages, from world objects, which get a screen tap.
    /// </summary>
    const int UI = 5;
    /// <summary>
    /// Last text reported per label. A label missing here counts as empty text.
    /// </summary>
    static readonly Dictionary<UILabel, string> labels = new Dictionary<UILabel, string>();
    static readonly Dictionary<Popup, bool> popups = new Dictionary<Popup, bool>();
    /// <summary>
    /// Last activeSelf per object that is neither a popup nor a popup's animated child. Popups have
    /// their own dictionary.
    /// </summary>
    static readonly Dictionary<GameObject, bool> shown = new Dictionary<GameObject, bool>();
    /// <summary>
    /// Last reported world position of the player and of each NPC, used to print moves.
    /// </summary>
    static readonly Dictionary<GartelixObject, Vector3> places = new Dictionary<GartelixObject, Vector3>();
    /// <summary>
    /// Indexes of the next unreported entries in AndroidJavaObject.Calls and Engine.Log. Report
    /// advances them, so each entry is printed exactly once.
    /// </summary>
    static int callsSeen, logSeen;

    public static int Main(string[] args)
    {
        // An empty first argument or "-" means read from standard input. The second argument, when
        // present, is the data folder.
        string file = args.Length > 0 && args[0] != "" && args[0] != "-" ? args[0] : null;
        if (file != null && !File.Exists(file)) { Console.Error.WriteLine("no input file " + file); return 1; }
        Start(args.Length > 1 ? args[1] : null);
        List<string> open = new List<string>();
        // Start has already run a baseline Report, so the popups dictionary now holds each popup's
        // active state after the first frames.
        foreach (KeyValuePair<Popup, bool> p in popups) if (p.Value) open.Add(p.Key.name);
        Console.WriteLine("GameScene started (data folder " + Application.persistentDataPath + "); open popups: " + string.Join(", ", open));
        TextReader input = file != null ? new StreamReader(file) : Console.In;
        // Reading ends at the end of input or at a line that is just "quit". The exit code is 0 in
        // both cases, and 1 only when the input file is missing.
        for (string line = input.ReadLine(); line != null && line.Trim() != "quit"; line = input.ReadLine())
        {
            Console.Write(Exec(line));
            if (Engine.QuitRequested) { Console.WriteLine("(the game quit)"); break; }
        }
        return 0;
    }

    // Engine.Reset, the engine's setup, then the scene "GameScene" loaded and its first frames run.
    public static void Start(string dataFolder = null)
    {
        // Sets the invariant culture on this thread so that numbers formatted in reports use '.'
        // as the decimal point whatever the machine's locale.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        Screen.SetResolution(960, 640, false);
        // Without a data folder argument, the default is a "data" folder beside the executable. It
        // is created if missing.
        Application.persistentDataPath = dataFolder ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        Directory.CreateDirectory(Application.persistentDataPath);
        // Setup registers the resources and the scene builder, so it must come before
        // LoadScene("GameScene").
        SceneBuilder.Setup();
        Quietly(() =>
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("GameScene");
            Engine.Frame();
            Engine.Frame();
        });
        // Clears all tracked state, then runs Report into a discarded builder. This records a
        // baseline, so the first input line reports only the changes it causes, not the whole
        // scene.
        labels.Clear(); popups.Clear(); shown.Clear(); places.Clear();
        callsSeen = logSeen = 0;
        Report(new StringBuilder());
    }

    public static GameScene Scene { get { return Get<GameScene>("GameScene"); } }

    // A name or a path ("a/b/c", matched from the end): an active object first, then an inactive one, then a
    // picker marker (the markers are named after their objects).
    public static GameObject Obj(string nameOrPath)
    {
        string[] parts = nameOrPath.Trim('/').Split('/');
        GameObject found = null;
        // Rank 0 means an active match, 1 an inactive one, 2 a picker marker, and 3 no match yet.
        // The picker test comes first, so even an active marker ranks 2.
        int rank = 3;
        foreach (GameObject g in All())
        {
            Transform t = g.transform;
            int i = parts.Length - 1;
            // Walks up the parent chain, comparing names from the path's last part backwards. For
            // "Popup/btnOK", an object named btnOK whose parent is named Popup matches, whatever
            // lies above. i below 0 means every part matched.
            for (; i >= 0 && t != null && t.name == parts[i]; i--) t = t.parent;
            if (i >= 0) continue;
            int r = g.GetComponent<GartelixObjectPicker>() != null ? 2 : g.activeInHierarchy ? 0 : 1;
            // The first active match in All's depth-first order wins at once. Otherwise the
            // lowest-ranked match found so far is kept.
            if (r == 0) return g;
            if (r < rank) { found = g; rank = r; }
        }
        // Falls back to GameObject.Find for objects that are not under SceneBuilder.Roots.
        return found ?? GameObject.Find(nameOrPath);
    }

    public static T Get<T>(string nameOrPath) where T : Component
    {
        GameObject g = Obj(nameOrPath);
        // Null when no object matches; otherwise whatever GetComponent returns for that object.
        return g == null ? null : g.GetComponent<T>();
    }

    // One input line: runs its event and returns what changed (the line itself first).
    public static string Exec(string line)
    {
        StringBuilder o = new StringBuilder();
        line = line.Trim();
        if (line.Length == 0) return "";
        // Comment lines are echoed as they are, without the "> " prefix, and do not trigger a
        // report.
        if (line.StartsWith("#")) return line + "\n";
        o.Append("> ").Append(line).Append('\n');
        Action act;
        // Parsing only builds the action. A malformed line returns before anything runs and before
        // Report, so pending log lines wait for the next line.
        try { act = Parse(line, o); }
        catch (Exception e) { return o.Append("  ! malformed line skipped (").Append(e.Message).Append(")\n").ToString(); }
        // An exception thrown while the event runs is printed, and Report still runs so that
        // partial changes are shown.
        try { Quietly(act); }
        catch (Exception e) { o.Append("  ! ").Append(e.GetType().Name).Append(": ").Append(e.Message).Append('\n'); }
        Report(o);
        return o.ToString();
    }

    static Action Parse(string line, StringBuilder o)
    {
        // Splits on any whitespace. The line is trimmed and non-empty, so w[0] always exists.
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            // wait takes exactly one number of seconds.
            case "wait": { float s = F(w, 1, 2); if (s < 0) throw new FormatException("negative time"); return () => Engine.Run(s); }
            // The tap target is the rest of the line, so names and paths containing spaces still
            // work.
            case "tap": { Need(w, 2); string name = Rest(line, 1); return () => Tap(name, o); }
            case "tapat": { float x = F(w, 1, 3), z = F(w, 2, 3); return () => TapWorld(new Vector3(x, 0, z), o); }
            case "drag": { float dx = F(w, 1, 3), dy = F(w, 2, 3); return () => Drag(dx, dy); }
            case "pinch": { float d = F(w, 1, 2); return () => Pinch(d); }
            case "key":
                {
                    Need(w, 2, 2);
                    // Enum.Parse is case-insensitive and also accepts plain numbers. IsDefined
                    // then rejects numbers that name no key.
                    KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
                    if (!Enum.IsDefined(typeof(KeyCode), k)) throw new FormatException("unknown key " + w[1]);
                    return () => Key(k);
                }
            // Only the input name is required. The text may be empty, which clears the input.
            case "type": { Need(w, 2); string name = w[1], text = Rest(line, 2); return () => Type(name, text, o); }
            case "send": { Need(w, 3); string name = w[1], method = w[2], text = Rest(line, 3); return () => Send(name, method, text, o); }
            default: throw new FormatException("unknown command " + w[0]);
        }
    }

    // The text after the first n words.
    static string Rest(string line, int n)
    {
        int i = 0;
        for (int k = 0; k < n; k++)
        {
            while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
            while (i < line.Length && !char.IsWhiteSpace(line[i])) i++;
        }
        return line.Substring(i).Trim();
    }

    static void Need(string[] w, int min, int max = int.MaxValue)
    {
        // The counts include the command word, so "wait 2" has two words.
        if (w.Length < min || w.Length > max) throw new FormatException("wrong number of arguments for " + w[0]);
    }

    static float F(string[] w, int i, int count)
    {
        // Checks that the whole line has exactly count words, then parses word i with '.' as the
        // decimal point. For example, "tapat 1.5 -3" needs count 3.
        Need(w, count, count);
        return float.Parse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    // ---- events ----
    static void Tap(string name, StringBuilder o)
    {
        GameObject g = Obj(name);
        if (g == null) { o.Append("  ! no object ").Append(name).Append('\n'); return; }
        if (!g.activeInHierarchy) { o.Append("  ! ").Append(name).Append(" is not shown\n"); return; }
        // World objects get a screen tap at their collider's bounds centre, or at their transform
        // position when they have no collider.
        if (g.layer != UI)
        {
            Collider c = g.GetComponent<Collider>();
            TapWorld(c != null ? c.bounds.center : g.transform.position, o);
            return;
        }
        // NGUI's tap on a widget (only through an enabled collider): the press, the release and the click, as messages.
        Collider bc = g.GetComponent<Collider>();
        // A widget with no collider still gets the messages. Only a disabled collider refuses the
        // tap.
        if (bc != null && !bc.enabled) { o.Append("  ! ").Append(name).Append(" takes no taps (collider off)\n"); return; }
        if (g.GetComponent<SubEventTrigger>() != null && g.GetComponent<UIEventTrigger>() == null) Engine.Frame();
        g.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        // The press and release are 0.1 s apart, and 0.3 s more runs after the click so that
        // reactions can show up in the report.
        Engine.Run(0.1f);
        g.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        g.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        Engine.Run(0.3f);
    }

    // A finger down and up at the point's place on the screen of the top camera.
    static void TapWorld(Vector3 p, StringBuilder o)
    {
        CameraView view = Get<CameraView>("CameraView");
        Camera cam = view.TopCamera;
        Vector3 s = cam.WorldToScreenPoint(p);
        // z at or below 0 means the point is behind the camera. x and y must fall inside the
        // screen rectangle.
        if (s.z <= 0 || s.x < 0 || s.x > Screen.width || s.y < 0 || s.y > Screen.height)
        {
            o.AppendFormat("  ! {0} is off the screen\n", p);
            return;
        }
        RaycastHit hit;
        // The raycasts only describe what lies under the point for the report. The tap itself
        // reaches the game through the queued input frames. A hit on the interface camera
        // overrides the world hit.
        string what = Physics.Raycast(cam.ScreenPointToRay(s), out hit) ? hit.collider.name + " (tag " + hit.collider.tag + ")" : "nothing";
        if (view.UICamera != null && Physics.Raycast(view.UICamera.ScreenPointToRay(s), out hit)) what = "the interface (" + hit.collider.name + ")";
        o.AppendFormat("  tap at screen ({0:F0}, {1:F0}) hits {2}\n", s.x, s.y, what);
        // Two frames: the first with the mouse pressed and a Began touch, the next with the mouse
        // released and no touches.
        Input.Queue(new InputFrame { mousePosition = s, mouseDown = true, touches = new[] { new Touch { position = s, phase = TouchPhase.Began } } });
        Input.Queue(new InputFrame { mousePosition = s, mouseUp = true });
        Engine.Run(0.3f);
    }

    static void Drag(float dx, float dy)
    {
        Vector3 a = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        for (int i = 0; i <= 6; i++)
        {
            // Seven frames from the screen centre, each at i/6 of the offset. For dx = 60 the x
            // offsets are 0, 10, …, 60. Phases are Began, then five Moved, then Ended.
            Vector3 p = a + new Vector3(dx, dy, 0) * (i / 6f);
            TouchPhase ph = i == 0 ? TouchPhase.Began : i == 6 ? TouchPhase.Ended : TouchPhase.Moved;
            Input.Queue(new InputFrame { mousePosition = p, mouseDown = i == 0, mouseHeld = i > 0 && i < 6, mouseUp = i == 6, touches = new[] { new Touch { position = p, phase = ph } } });
        }
        Engine.Run(0.3f);
    }

    // Two fingers spreading apart by d pixels (closing when d is negative) around the screen's middle.
    static void Pinch(float d)
    {
        Vector2 c = new Vector2(Screen.width / 2f, Screen.height / 2f);
        for (int i = 0; i <= 6; i++)
        {
            // Half the finger gap. Opening starts at a gap of 100 and grows by d: for d = 60, half
            // goes 50 → 80. Closing starts at 100 − d and ends at 100: for d = −60, half goes 80 →
            // 50. The gap never drops below 100.
            float half = ((d < 0 ? 100 - d : 100) + d * i / 6f) / 2;
            TouchPhase ph = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
            Input.Queue(new InputFrame { touches = new[] { new Touch { fingerId = 0, position = new Vector2(c.x - half, c.y), phase = ph }, new Touch { fingerId = 1, position = new Vector2(c.x + half, c.y), phase = ph } } });
        }
        // An empty frame lifts both fingers. No frame carries an Ended phase for the pinch.
        Input.Queue(new InputFrame());
        Engine.Run(0.3f);
    }

    static void Key(KeyCode k)
    {
        InputFrame down = new InputFrame(), up = new InputFrame();
        // The key goes down in one frame and up in the next.
        down.keysDown.Add(k);
        up.keysUp.Add(k);
        Input.Queue(down);
        Input.Queue(up);
        Engine.Run(0.3f);
    }

    static void Type(string name, string text, StringBuilder o)
    {
        UIInput input = Get<UIInput>(name);
        if (input == null) { o.Append("  ! no input ").Append(name).Append('\n'); return; }
        // Sets the input's value directly. No key events are generated.
        input.value = text;
    }

    // The agent's answer, delivered as the engine's UnitySendMessage does: to the active object of that name.
    static void Send(string name, string method, string text, StringBuilder o)
    {
        // Unlike Obj, GameObject.Find sees only active objects. One frame then runs so the
        // receiver's reaction can take effect.
        GameObject g = GameObject.Find(name);
        if (g == null) { o.Append("  ! no active object ").Append(name).Append('\n'); return; }
        g.SendMessage(method, text);
        Engine.Frame();
    }

    // ---- what changed ----
    static IEnumerable<GameObject> All()
    {
        // Pre-order depth-first walk over every root and all descendants, inactive ones included.
        // Pushing in reverse keeps creation order. Null roots are skipped.
        Stack<Transform> todo = new Stack<Transform>();
        for (int i = SceneBuilder.Roots.Count - 1; i >= 0; i--) if (SceneBuilder.Roots[i] != null) todo.Push(SceneBuilder.Roots[i].transform);
        while (todo.Count > 0)
        {
            Transform t = todo.Pop();
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--) todo.Push(t.GetChild(i));
        }
    }

    static void Report(StringBuilder o)
    {
        // Collects the objects once, so all sections of the report see the same set.
        List<GameObject> all = new List<GameObject>(All());
        foreach (GameObject g in all)
        {
            Popup p = g.GetComponent<Popup>();
            bool was, now = g.activeSelf;
            if (p != null)
            {
                // A popup seen for the first time counts as closed before, so if it is active it
                // is reported as opened.
                popups.TryGetValue(p, out was);
                if (was != now) o.Append("  popup ").Append(g.name).Append(now ? " opened\n" : " closed\n");
                popups[p] = now;
            }
            else if (g.GetComponent<PopupAnimation>() == null)
            {
                // An object seen for the first time is only recorded. It is printed only when its
                // own activeSelf flips later.
                if (shown.TryGetValue(g, out was) && was != now) o.Append(now ? "  shown " : "  hidden ").Append(PathOf(g)).Append('\n');
                shown[g] = now;
            }
        }
        foreach (GameObject g in all)
        {
            UILabel l = g.GetComponent<UILabel>();
            if (l == null) continue;
            string was;
            if (!labels.TryGetValue(l, out was)) was = "";
            // Newlines are escaped so each change stays on one output line.
            if (was != l.text) o.Append("  label ").Append(LabelName(l)).Append(" = \"").Append(l.text.Replace("\n", "\\n")).Append("\"\n");
            labels[l] = l.text;
        }
        foreach (GameObject g in all)
        {
            GartelixObject c = g.GetComponent<GartelixObject>();
            // Only active players and NPCs are tracked.
            if (!(c is Player || c is GartelixNPC) || !g.activeInHierarchy) continue;
            Vector3 was, now = g.transform.position;
            // The stored place is replaced on every report, so a move is printed only if it
            // exceeds 0.5 units between two reports. Slower drift is never printed.
            if (places.TryGetValue(c, out was) && Vector3.Distance(was, now) > 0.5f)
                o.AppendFormat("  moved {0} ({1:F1}, {2:F1}) -> ({3:F1}, {4:F1})\n", g.name, was.x, was.z, now.x, now.z);
            places[c] = now;
        }
        for (; callsSeen < AndroidJavaObject.Calls.Count; callsSeen++)
        {
            AndroidCall call = AndroidJavaObject.Calls[callsSeen];
            List<string> args = new List<string>();
            foreach (object a in call.Args)
            {
                string s = Convert.ToString(a, CultureInfo.InvariantCulture) ?? "null";
                // Each argument is shortened to 160 characters. Null arguments print as "null".
                args.Add(Short(s, 160));
            }
            o.Append("  agent ").Append(call.Method).Append('(').Append(string.Join(", ", args)).Append(")\n");
        }
        // Log entries are cut to 300 characters. Continuation lines are indented under the "log:"
        // prefix.
        for (; logSeen < Engine.Log.Count; logSeen++) o.Append("  log: ").Append(Short(Engine.Log[logSeen], 300).Replace("\n", "\n       ")).Append('\n');
    }

    /// <summary>
    /// For a 200-character s and n = 160, returns the first 160 characters followed by "... (200
    /// chars)".
    /// </summary>
    static string Short(string s, int n) { return s.Length > n ? s.Substring(0, n) + "... (" + s.Length + " chars)" : s; }

    // An object's name or status label is named after its object; other labels by their path under the interface root.
    static string LabelName(UILabel l)
    {
        // A name label takes precedence over a status label when both components are present.
        MonoBehaviour follower = (MonoBehaviour)l.GetComponent<GartelixObjectName>() ?? l.GetComponent<GartelixStatus>();
        if (follower != null)
        {
            // Reads the component's non-public instance field "target" through reflection.
            GameObject target = (GameObject)follower.GetType().GetField("target", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(follower);
            // For example, "Charles.status" or "Charles.name". "?" stands in when target is null.
            return (target == null ? "?" : target.name) + (follower is GartelixStatus ? ".status" : ".name");
        }
        return PathOf(l.gameObject);
    }

    // The path from the scene's root, or from the interface root for the interface.
    static string PathOf(GameObject g)
    {
        string path = g.name;
        // Stops below "UI Root", so interface paths read like "HUD/lblTime". Objects outside the
        // interface get their full path from the top-level parent.
        for (Transform t = g.transform.parent; t != null && t.name != "UI Root"; t = t.parent) path = t.name + "/" + path;
        return path;
    }

    // The stand-in writes its log lines to the console as they happen; the host reports them after each line instead.
    static void Quietly(Action a)
    {
        TextWriter stdout = Console.Out;
        Console.SetOut(TextWriter.Null);
        try { a(); }
        finally { Console.SetOut(stdout); }
    }
}

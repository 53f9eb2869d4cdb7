// The start: does Unity's part for the game - registers the scenes, runs the frames at 30 a second
// of game time and passes on the player's typed commands (see README.md), one a line from
// standard input. After each command it prints what changed on the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

static class Program
{
    static int Main()
    {
        // Save data goes under the folder named by GAME_DATA when it is set, otherwise under a
        // relative "data" folder.
        Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? "data";
        // The random generator is seeded only when GAME_SEED parses as an integer; without it,
        // runs are not repeatable.
        if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out int seed)) UnityEngine.Random.InitState(seed);
        NtpResponder.Start();
        // Each builder is registered under the name its scene is loaded by, and all three are in
        // place before the first LoadPending.
        Engine.RegisterScene("Lobby", Scenes.LobbyScene);
        Engine.RegisterScene("Dungeon", Scenes.DungeonScene);
        Engine.RegisterScene("Main", Scenes.MainScene);
        Engine.LoadPending();
        // One frame runs before the first snapshot, so the baseline screen is the scene as it
        // stands after its first step rather than straight after building.
        Frames(1);
        // This baseline is what each command's printed changes are measured against.
        var screen = Screen();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without being echoed.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // Empty entries are dropped, so repeated spaces don't shift the arguments, and word[0]
            // always exists because the trimmed line is not empty.
            var word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A missing argument surfaces as IndexOutOfRangeException, and a bad number or an
            // unknown command as FormatException; both print the usage hint and skip the diff,
            // while any other exception is not caught here.
            try
            {
                if (word[0] == "quit") break;
                // A command that reports nothing changed, such as show, pref or a press on an
                // object that is not shown, prints no diff and leaves the baseline as it was.
                if (!Run(word)) continue;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? usage: see README.md (" + e.Message + ")");
                continue;
            }
            // Keys that are new print with their value, changed keys print as old -> new, and keys
            // that disappeared print as (gone); the new snapshot then becomes the baseline.
            var now = Screen();
            foreach (var kv in now)
                if (!screen.TryGetValue(kv.Key, out var old)) Console.WriteLine("  " + kv.Key + ": " + kv.Value);
                else if (old != kv.Value) Console.WriteLine("  " + kv.Key + ": " + old + " -> " + kv.Value);
            foreach (var kv in screen)
                if (!now.ContainsKey(kv.Key)) Console.WriteLine("  " + kv.Key + ": (gone)");
            screen = now;
            // A quit asked for by the game ends the loop only after this command's changes have
            // been printed.
            if (Engine.QuitRequested) break;
        }
        Engine.Quit();
        Console.WriteLine("[Application] quit");
        return 0;
    }

    /// <summary>Runs one command; false when it changes nothing on the screen (show, pref).</summary>
    static bool Run(string[] w)
    {
        switch (w[0])
        {
            case "wait":
                // wait takes seconds, which are converted to whole frames (see Seconds).
                Frames(Seconds(w[1]));
                return true;
            case "tap":
                // tap is a press and release on the same object with no hold, so only the press
                // frame and the release frame run.
                return Press(w[1], w[1], 0f);
            case "hold":
                return Press(w[1], w[1], float.Parse(w[2], CultureInfo.InvariantCulture));
            case "drag":
                // drag presses on the first named object and releases on the second.
                return Press(w[1], w[2], 0f);
            case "call":
                // The optional third word is passed to the method as its single argument.
                Call(w[1], w.Length > 2 ? w[2] : null);
                Frames(1);
                return true;
            case "key":
                // Only the Escape key is supported; any other key name is reported as a usage
                // error.
                if (w[1] != "escape") throw new FormatException("only 'key escape'");
                Input.PressKey(KeyCode.Escape);
                Frames(1);
                return true;
            case "show":
                if (w.Length > 1) ShowOne(w[1]);
                else foreach (var kv in Screen()) Console.WriteLine(kv.Key + ": " + kv.Value);
                return false;
            case "pref":
                // The string value is tried first; when GetString gives null, the integer value is
                // printed instead.
                Console.WriteLine(w[1] + ": " + (!PlayerPrefs.HasKey(w[1]) ? "(none)"
                    : PlayerPrefs.GetString(w[1], null) ?? PlayerPrefs.GetInt(w[1]).ToString()));
                return false;
        }
        // Reaching this line means no case matched, and Main reports the word as an unknown
        // command.
        throw new FormatException("unknown command '" + w[0] + "'");
    }

    /// <summary>
    /// Seconds are divided by the frame time and rounded to a whole frame count; at 30 frames a
    /// second, "1.5" gives 45 frames.
    /// </summary>
    static int Seconds(string s) { return (int)Math.Round(float.Parse(s, CultureInfo.InvariantCulture) / Engine.FrameTime); }

    static void Frames(int n)
    {
        // Stepping stops early once the game has asked to quit.
        for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Step();
    }

    /// <summary>Press on one object, move to another over a few frames (or stay), release there.</summary>
    static bool Press(string fromName, string toName, float holdSeconds)
    {
        var from = OnScreen(fromName);
        // tap and hold look the name up only once, so both ends of the press are the same object.
        var to = fromName == toName ? from : OnScreen(toName);
        // OnScreen has already printed why the lookup failed; returning false suppresses the diff.
        if (from == null || to == null) return false;
        var a = Point(from);
        var b = Point(to);
        // The pointer goes down at the start point and is held there for one frame before any
        // movement.
        Input.SetPointer(a, true);
        Frames(1);
        // A drag moves in six equal steps of one frame each; at i = 3 the pointer is halfway
        // between the two objects.
        if (fromName != toName)
            for (int i = 1; i <= 6; i++) { Input.SetPointer(a + (b - a) * (i / 6f), true); Frames(1); }
        else Frames(Seconds(holdSeconds.ToString(CultureInfo.InvariantCulture)));
        Input.SetPointer(b, false);
        Frames(1);
        return true;
    }

    static Vector3 Point(GameObject go)
    {
        // The world position is mapped to screen pixels through the camera tagged MainCamera, and
        // depth is dropped.
        var p = Camera.main.WorldToScreenPoint(go.transform.position);
        return new Vector3(p.x, p.y, 0);
    }

    /// <summary>The active object of that name that is on the screen.</summary>
    static GameObject OnScreen(string name)
    {
        // Every object with the name is collected first, so that "no such object" can be told
        // apart from "exists but is not shown"; the first shown match wins.
        var all = Engine.SceneObjects().Where(g => g.name == name).ToList();
        if (all.Count == 0) { Console.WriteLine("? no active object '" + name + "'"); return null; }
        foreach (var go in all)
            if (Shown(go)) return go;
        Console.WriteLine("? '" + name + "' is not on the screen");
        return null;
    }

    /// <summary>What a scene button does: the method on the live script, with a number or an object.</summary>
    static void Call(string target, string arg)
    {
        // The target splits at its last dot into a script type name and a method name, for example
        // Cs_Main.onClick gives Cs_Main and onClick.
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
        // The type is looked up by name in the assembly that holds the game scripts.
        var type = typeof(Cs_Main).Assembly.GetType(typeName) ?? throw new FormatException("no script " + typeName);
        // The method is called on the first live instance of the script type.
        var script = UnityEngine.Object.FindObjectOfType(type);
        if (script == null) { Console.WriteLine("? no live " + typeName); return; }
        // Only methods with zero or one parameter qualify; with no argument the zero-parameter
        // overload is preferred, and with an argument the one-parameter overload is preferred.
        var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(m => m.Name == methodName && m.GetParameters().Length <= 1)
            .OrderBy(m => arg == null ? m.GetParameters().Length : -m.GetParameters().Length).FirstOrDefault()
            ?? throw new FormatException("no method " + target);
        object[] args = null;
        if (method.GetParameters().Length == 1)
        {
            var p = method.GetParameters()[0];
            // When no argument was given to a one-parameter method, its default value is used if
            // it has one, otherwise null.
            if (arg == null) args = new[] { p.HasDefaultValue ? p.DefaultValue : null };
            else if (p.ParameterType == typeof(GameObject)) args = new object[] { GameObject.Find(arg) };
            else args = new[] { Convert.ChangeType(arg, p.ParameterType, CultureInfo.InvariantCulture) };
        }
        try
        {
            var r = method.Invoke(script, args);
            // A method that returns an IEnumerator is started as a coroutine on the script, as a
            // button would start it.
            if (r is System.Collections.IEnumerator e) ((MonoBehaviour)script).StartCoroutine(e);
        }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }

    /// <summary>The screen, one item a line: the scene, open panels, shown labels, each slot's top and the
    /// tops on the field. An item is named by its object, or by its path where names repeat.</summary>
    static Dictionary<string, string> Screen()
    {
        var items = new List<KeyValuePair<GameObject, string>>();
        foreach (var go in Engine.SceneObjects())
        {
            if (!Shown(go)) continue;
            var label = go.GetComponent<UILabel>();
            // A label counts only when it is enabled, has text, and its combined alpha is above
            // 0.01, so labels that have faded out drop off the screen.
            if (label != null && label.enabled && !string.IsNullOrEmpty(label.text) && Alpha(go) > 0.01f)
                items.Add(new KeyValuePair<GameObject, string>(go, label.text));
            // A popup reads as "open" only when Shown passed, which means it is active and not
            // scaled down to zero.
            if (Scenes.Panels.Contains(go)) items.Add(new KeyValuePair<GameObject, string>(go, "open"));
            string slot = Slot(go);
            if (slot != null) items.Add(new KeyValuePair<GameObject, string>(go, slot));
            // The field's tops are found through any of the three top scripts; the boss and event
            // objects have no top sprite and are listed without one.
            var top = go.GetComponent<Cs_Top>()?.uiTop ?? go.GetComponent<DS_Top>()?.uiTop ?? go.GetComponent<DG_Top>()?.uiTop;
            if (top != null) items.Add(new KeyValuePair<GameObject, string>(go, "on the field: " + top.spriteName));
            else if (go.GetComponent<DG_BossTop>() != null || go.GetComponent<Cs_Event>() != null)
                items.Add(new KeyValuePair<GameObject, string>(go, "on the field"));
        }
        // The scene name is always the first entry.
        var result = new Dictionary<string, string> { ["scene"] = Engine.SceneName };
        foreach (var kv in items)
        {
            // The bare name is used only when no other item shares it; otherwise the path is used,
            // so the Btn_Sell on each stage becomes goDragStage/Btn_Sell and goDropStage/Btn_Sell.
            string key = items.Count(o => o.Key.name == kv.Key.name) > 1 ? Path(kv.Key) : kv.Key.name;
            while (result.ContainsKey(key)) key += "'";
            result[key] = kv.Value;
        }
        return result;
    }

    static string Slot(GameObject go)
    {
        var a = go.GetComponent<Cs_TopSlot>();
        var b = go.GetComponent<DS_TopSlot>();
        var c = go.GetComponent<DG_TopSlot>();
        if (a == null && b == null && c == null) return null;
        // Dungeon slots report only their sprite and whether they are running.
        if (c != null) return c.tdSlot == null ? "empty" : c.tdSlot.stSpriteName + (c.blRunning ? " running" : "");
        var td = a != null ? a.tdSlot : b.tdSlot;
        if (td == null) return "empty";
        // When a slot carries both scripts, the Cs_TopSlot flags are the ones read.
        var flags = a != null ? new[] { a.blLock, a.blWrapping, a.blGift, a.blRunning } : new[] { b.blLock, b.blWrapping, b.blGift, b.blRunning };
        var words = new[] { "locked", "wrapped", "gift", "running" };
        // Flags that are set are appended in a fixed order, for example a sprite name followed by
        // " locked running".
        return td.stSpriteName + string.Concat(flags.Select((f, i) => f ? " " + words[i] : ""));
    }

    /// <summary>Active, on the screen and not shrunk to nothing by a closed popup's scale.</summary>
    static bool Shown(GameObject go)
    {
        // A near-zero world scale hides the whole subtree of a closed scale-tweened popup, even
        // though it is still active.
        var s = go.transform.lossyScale;
        var p = Point(go);
        // The point must lie within the screen's pixel bounds, so the drop stage, placed 2600 px
        // to the right, does not count until it is moved in.
        return go.activeInHierarchy && Math.Abs(s.x) > 1e-6f && Math.Abs(s.y) > 1e-6f
            && p.x >= 0 && p.x <= UnityEngine.Screen.width && p.y >= 0 && p.y <= UnityEngine.Screen.height;
    }

    /// <summary>A widget's alpha times its parents', as NGUI draws it.</summary>
    static float Alpha(GameObject go)
    {
        // The walk starts at the object itself and multiplies the alpha of every widget up to the
        // root; a fully opaque label under a sprite at 0.5 alpha comes out at 0.5.
        float a = 1f;
        for (var t = go.transform; t != null; t = t.parent)
        {
            var w = t.GetComponent<UIWidget>();
            if (w != null) a *= w.color.a;
        }
        return a;
    }

    static string Path(GameObject go)
    {
        // The walk stops below the top object, so a child of the UI Root, or an object at the
        // scene root, is named by its name alone.
        return go.transform.parent == null || go.transform.parent.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
    }

    static void ShowOne(string name)
    {
        // Unlike OnScreen, this takes the first object with the name whether or not it is shown.
        var go = Engine.SceneObjects().FirstOrDefault(g => g.name == name);
        if (go == null) { Console.WriteLine(name + ": no active object"); return; }
        var parts = new List<string> { Shown(go) ? "shown" : "hidden", "at " + go.transform.localPosition };
        // One entry is written per component: label text, sprite fill, alpha and greyed state,
        // whether a button is live (both enabled and isEnabled), collider state, and particles
        // only while they are playing.
        foreach (var c in go.GetComponents<Component>())
        {
            if (c is UILabel l) parts.Add("label '" + l.text + "'" + (l.enabled ? "" : " disabled"));
            else if (c is UISprite s) parts.Add("sprite " + s.spriteName + (s.enabled ? "" : " disabled") + " fill " + s.fillAmount.ToString("0.##", CultureInfo.InvariantCulture)
                + " alpha " + s.color.a.ToString("0.##", CultureInfo.InvariantCulture) + (s.applyGradient ? " greyed" : ""));
            else if (c is UIButton b) parts.Add("button " + (b.enabled && b.isEnabled ? "live" : "off"));
            else if (c is Collider col) parts.Add("collider " + (col.enabled ? "on" : "off"));
            else if (c is ParticleSystem p && p.isPlaying) parts.Add("particles playing");
        }
        string slot = Slot(go);
        if (slot != null) parts.Add("slot " + slot);
        Console.WriteLine(name + ": " + string.Join(", ", parts));
    }
}

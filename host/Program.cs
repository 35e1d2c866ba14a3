// The start: does what Unity's player does for this game. It builds the scenes (Scenes.cs), runs
// the frame loop at about 30 frames a second and feeds the typed commands of DESIGN.md to the game.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const float FrameTime = 1f / 30f;

    /// <summary>
    /// Thread-safe, because the stdin reader thread adds lines while the main thread takes them in
    /// Frame; Play adds from its caller.
    /// </summary>
    static readonly BlockingCollection<string> commands = new BlockingCollection<string>();
    /// <summary>
    /// Touch steps queued by Drag and run one per frame; while any are queued no command is taken,
    /// so a tap or drag finishes before the next command starts.
    /// </summary>
    static readonly Queue<Action> inputSteps = new Queue<Action>();
    static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// waitUntil is the clock time in seconds before which no command runs, set by "wait";
    /// lastFrame is the previous frame's time, used for the engine's delta.
    /// </summary>
    static double waitUntil, lastFrame;

    public static int Main(string[] args)
    {
        string device = "player";
        string server = "127.0.0.1:5055";
        // Flags are read in pairs; a flag in last place has no value and is ignored, and a
        // repeated flag keeps its last value.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--device") device = args[i + 1];
            if (args[i] == "--server") server = args[i + 1];
        }
        Start(device, server);

        // A background thread, so it never keeps the process alive; at end of input it stops
        // adding, but the frame loop goes on until the game quits.
        new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
                commands.Add(line);
        }) { IsBackground = true }.Start();

        while (!Engine.QuitRequested)
            Frame();
        Console.Out.Flush();
        return 0;
    }

    /// <summary>
    /// Sets up the device and loads scene "Menu", as Unity does when the app starts.
    /// </summary>
    public static void Start(string device, string server)
    {
        // Prefs live in TTT_DATA or ".ttt-data", one file per device name, so players started with
        // different --device values keep separate prefs.
        string dataDir = Environment.GetEnvironmentVariable("TTT_DATA") ?? ".ttt-data";
        Directory.CreateDirectory(dataDir);
        Engine.Reset();
        Engine.DeviceId = device;
        Engine.PlayerPrefsPath = Path.Combine(dataDir, device + ".prefs.json");
        PhotonNetwork.ServerAddress = server;
        Engine.SceneBuilder = Scenes.Build;
        SceneManager.LoadScene("Menu");
    }

    /// <summary>
    /// Runs the given commands, then the frames until they are all done or the game quits.
    /// </summary>
    public static void Play(params string[] lines)
    {
        foreach (string line in lines)
            commands.Add(line);
        // Runs frames until nothing is queued and any wait has passed. For Play("tap 4"): frame 1
        // runs the command and queues press and release, frames 2 and 3 run them, then both queues
        // are empty and it returns.
        while (!Engine.QuitRequested && (commands.Count > 0 || inputSteps.Count > 0 || clock.Elapsed.TotalSeconds < waitUntil))
            Frame();
    }

    /// <summary>
    /// One frame: the next input step or the commands that are due, then the engine's frame; it
    /// lasts about a thirtieth of a second.
    /// </summary>
    static void Frame()
    {
        double now = clock.Elapsed.TotalSeconds;
        if (inputSteps.Count > 0)
            inputSteps.Dequeue()();
        else
            while (now >= waitUntil && inputSteps.Count == 0 && !Engine.QuitRequested && commands.TryTake(out string command))
                Run(command.Trim(), now);

        // The delta is capped at 0.1 s, so a stall or the first frame (lastFrame starts at 0)
        // doesn't advance the game further; a 0.5 s gap steps 0.1.
        Engine.Step((float)Math.Min(now - lastFrame, 0.1));
        lastFrame = now;
        Console.Out.Flush();

        double sleep = FrameTime - (clock.Elapsed.TotalSeconds - now);
        if (sleep > 0)
            Thread.Sleep(TimeSpan.FromSeconds(sleep));
    }

    static void Run(string command, double now)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            switch (words[0])
            {
                // Seconds are parsed in invariant culture, so "1.5" reads the same under any
                // system locale.
                case "wait": waitUntil = now + double.Parse(words[1], CultureInfo.InvariantCulture); break;
                case "press": Press(words[1]); break;
                // The first word names Type.field; the rest is the text, rejoined with single
                // spaces, so runs of spaces collapse.
                case "type": TypeText(words[1], string.Join(" ", words.Skip(2))); break;
                // A tap is a drag whose ends match, so only press and release are queued.
                case "tap": Drag(SquarePoint(words[1]), SquarePoint(words[1])); break;
                case "drag": Drag(SquarePoint(words[1]), SquarePoint(words[2])); break;
                case "key": Engine.PressKey(KeyCode.Escape); break;
                case "pause": Engine.SetPaused(true); break;
                case "resume": Engine.SetPaused(false); break;
                case "show": Show(); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("unknown command: " + command); break;
            }
        }
        catch (Exception e)
        {
            // A missing word, a bad number or a failed lookup lands here; for a reflected call the
            // inner exception carries the game's own message, so that one is printed.
            Console.WriteLine("command failed: " + command + ": " + (e.InnerException ?? e).Message);
        }
    }

    /// <summary>
    /// The active component of the named type and one of its members, as "Type.member".
    /// </summary>
    static Component Find(string typeAndMember, out string member)
    {
        // Split at the last dot, so "Ns.Type.Method" gives type "Ns.Type" and member "Method";
        // with no dot, Substring(0, -1) throws and Run reports it.
        int dot = typeAndMember.LastIndexOf('.');
        member = typeAndMember.Substring(dot + 1);
        string typeName = typeAndMember.Substring(0, dot);
        Type type = typeof(UIController).Assembly.GetTypes().First(t => t.Name == typeName || t.FullName == typeName);
        // Only active objects are searched, and the first instance of the type found is used.
        return UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(c => type.IsInstanceOfType(c))
            ?? throw new InvalidOperationException("no active " + typeName);
    }

    static void Press(string typeAndMethod)
    {
        Component target = Find(typeAndMethod, out string method);
        // Scenes.Wired is keyed by the component's runtime type name and the method; an unwired or
        // inactive button falls through to calling the method directly, which needs a public
        // parameterless instance method.
        if (Scenes.Wired.TryGetValue(target.GetType().Name + "." + method, out Button button) && button != null && button.gameObject.activeInHierarchy)
        {
            // A wired button is pressed as a touch does it: pointer down, pointer up, then its On Click list.
            foreach (EventTriggerType kind in new[] { EventTriggerType.PointerDown, EventTriggerType.PointerUp })
                foreach (EventTrigger.Entry entry in button.GetComponent<EventTrigger>().triggers.Where(e => e.eventID == kind))
                    entry.callback.Invoke(new BaseEventData());
            button.onClick.Invoke();
            return;
        }
        target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, System.Type.EmptyTypes).Invoke(target, null);
    }

    static void TypeText(string typeAndField, string text)
    {
        Component target = Find(typeAndField, out string field);
        TMP_InputField input = (TMP_InputField)target.GetType().GetField(field).GetValue(target);
        input.text = text;
    }

    static Vector2 SquarePoint(string square)
    {
        if (square == "off") return new Vector2(Screen.width / 2f, 20f);
        Grid grid = UnityEngine.Object.FindObjectOfType<Grid>();
        // The square's number indexes the board row by row, 0 to 8, and its world position is
        // mapped to screen pixels through the main camera.
        Vector3 point = Camera.main.WorldToScreenPoint(grid.arraySqaures[int.Parse(square)].transform.position);
        return new Vector2(point.x, point.y);
    }

    /// <summary>
    /// Touch at one point, move to the other while held, release there: one frame each.
    /// </summary>
    static void Drag(Vector2 from, Vector2 to)
    {
        // Each step is a closure that Frame runs in a frame of its own, so the engine sees down,
        // held and released as separate frames.
        inputSteps.Enqueue(() => Engine.SetMouse(from, true));
        if (to != from)
            inputSteps.Enqueue(() => Engine.SetMouse(to, true));
        inputSteps.Enqueue(() => Engine.SetMouse(to, false));
    }

    static bool Shown(UIScreen screen)
    {
        // The loading screen counts as shown only while its block panel is active, a popup only
        // while its popuop object is; any other screen found counts as shown.
        if (screen is UILoading loading)
            return loading.blockPanel.gameObject.activeInHierarchy;
        return !(screen is UIPopUp popUp) || popUp.popuop.gameObject.activeInHierarchy;
    }

    static void Show()
    {
        Console.WriteLine("--- screen");
        foreach (UIScreen screen in UnityEngine.Object.FindObjectsOfType<UIScreen>().Where(Shown))
            Console.WriteLine("[" + screen.name + "]");
        foreach (TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
            if (!string.IsNullOrEmpty(text.text))
                Console.WriteLine(text.name + ": " + text.text.Replace("\n", " "));
        foreach (TMP_InputField input in UnityEngine.Object.FindObjectsOfType<TMP_InputField>())
            Console.WriteLine(input.name + " (input): " + input.text);
        Grid grid = UnityEngine.Object.FindObjectOfType<Grid>();
        // Only a nine-square board prints, as three rows of three; each state indexes ".OX", so 0
        // prints ".", 1 "O" and 2 "X".
        if (grid != null && grid.arraySqaures.Count == 9)
            for (int row = 0; row < 3; row++)
                Console.WriteLine(string.Concat(grid.arraySqaures.Skip(row * 3).Take(3).Select(s => ".OX"[(int)s.squareState])));
        Console.WriteLine("---");
    }
}

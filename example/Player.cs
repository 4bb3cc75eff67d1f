// The Unity player's part: registers the scenes, runs the frames and passes one player action at a time.
// Program drives it in real time from standard input; tests drive it in-process with a stepped clock.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the engine for one session: Start builds the player and loads the first scene, and each
/// action line goes through Do, Run and Frame. Every printed line lands in two builders: log keeps
/// all of them, and captured holds only those printed since the last Do began.
/// </summary>
public class Player
{
    // Scenes in build order; the ones without a file are scene names the scripts load but no script fills.
    public static readonly string[] Scenes = { "LoginScene", "StartScene", "LobbyScene", "GameScene", "MultiplayerGameScene",
        "LobiScene", "whatsapp", "MaintainaceScene", "NewGameVersion", "PublicTableBet", "PrivateTableBet", "PaymentPage",
        "GameHistory", "RedeemPanel", "TransactionPanel", "ShareApp", "ChatPanel" };
    /// <summary>
    /// Game seconds per frame in stepped mode, so "wait 1" there runs Math.Round(1 / 0.02) = 50
    /// frames.
    /// </summary>
    public const float FrameTime = 0.02f;

    /// <summary>
    /// Taken around every read and write of captured and log, including inside the Output handler.
    /// </summary>
    static readonly object gate = new object();
    /// <summary>
    /// Static and replaced on each Start; the newest player's handler fills it, and Do clears it
    /// before each action so it returns only that action's lines.
    /// </summary>
    static StringBuilder captured = new StringBuilder();
    readonly bool realTime;
    readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Wall-clock seconds of the previous real-time frame; it starts at 0, so the first frame
    /// measures from construction and is clamped to 0.1 s.
    /// </summary>
    double lastFrame;
    /// <summary>
    /// The object that last got pointer-down and begin-drag; Release sets it back to null, so the
    /// next drag on that object starts over.
    /// </summary>
    GameObject dragged;

    /// <summary>Everything printed since Start (log, scene changes, popups, answers to actions).</summary>
    public string Log { get { lock (gate) return log.ToString(); } }
    readonly StringBuilder log = new StringBuilder();
    public bool Echo { get; set; }
    public bool Quit { get; private set; }

    /// <summary>
    /// Echo follows realTime, so the interactive run prints to the console and stepped runs print
    /// nothing.
    /// </summary>
    Player(bool realTime) { this.realTime = realTime; Echo = realTime; }

    public static Player Start(string server, string prefsFile, string scene, bool realTime)
    {
        // Output is reassigned below to this player's handler, so lines no longer reach the
        // builders of any earlier player.
        Engine.Reset();
        if (!server.EndsWith("/")) server += "/";
        var p = new Player(realTime);
        captured = new StringBuilder();
        Engine.Output = line =>
        {
            lock (gate)
            {
                captured.AppendLine(line);
                p.log.AppendLine(line);
            }
            // Echoing happens outside the lock, so console writes never hold up other appends.
            if (p.Echo) Console.WriteLine(line);
        };
        SceneLoader.Server = server;
        PhotonNetwork.PhotonServerSettings.AppSettings.Server = server;
        PlayerPrefs.FilePath = prefsFile;
        // Scene scripts are read from the Scenes folder beside the built program, not from the
        // working directory.
        string dir = Path.Combine(AppContext.BaseDirectory, "Scenes");
        for (int i = 0; i < Scenes.Length; i++)
        {
            string name = Scenes[i], file = Path.Combine(dir, name + ".txt");
            // The array index becomes the build index; the callback runs when that scene loads,
            // and it builds the scene only if NAME.txt exists.
            Engine.RegisterScene(name, i, () =>
            {
                Print("[scene] " + name);
                if (File.Exists(file)) SceneLoader.Load(file);
                else Print("[scene] " + name + ": no script of src/ fills this scene; it loads empty");
            });
        }
        // A null scene starts at LoginScene.
        SceneManager.LoadScene(scene ?? "LoginScene");
        p.Step(2);              // the scene is built at the end of the first frame, its Start runs in the second
        return p;
    }

    public static void Print(string line) => Engine.Output?.Invoke(line);

    /// <summary>Runs one frame: 0.02 s in stepped mode, the time gone by (at most 0.1 s) in real time.</summary>
    public void Frame()
    {
        float dt = FrameTime;
        if (realTime)
        {
            double now = clock.Elapsed.TotalSeconds;
            // In real time, frames are paced to at most 60 a second. dt is clamped to 0.001–0.1 s,
            // so a 0.5 s stall advances the game by only 0.1 s.
            double wait = lastFrame + 1.0 / 60 - now;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            now = clock.Elapsed.TotalSeconds;
            dt = (float)Math.Min(0.1, Math.Max(0.001, now - lastFrame));
            lastFrame = now;
        }
        else Thread.Sleep(1);
        Engine.Step(dt);
        // Quit latches after the step and is never cleared; Step, WaitUntil, wait and Program's
        // loop all stop on it.
        if (Application.quitRequested) Quit = true;
    }

    public void Step(int frames) { for (int i = 0; i < frames && !Quit; i++) Frame(); }

    /// <summary>Runs frames until the condition holds or the (game) seconds are over; returns the condition.</summary>
    public bool WaitUntil(Func<bool> condition, float seconds)
    {
        // The deadline is in game time, so in stepped mode 1 second means 50 frames whatever the
        // wall clock. The last check re-evaluates the condition, so a condition that becomes true
        // on the final frame still counts.
        float end = Time.time + seconds;
        while (!condition())
        {
            if (Time.time >= end || Quit) return condition();
            Frame();
        }
        return true;
    }

    /// <summary>Runs one action line; returns what was printed meanwhile.</summary>
    public string Do(string action)
    {
        // Cleared first, so blank lines and "#" lines return "". An exception thrown by the action
        // becomes a printed "! message" instead of ending the session.
        lock (gate) captured.Clear();
        action = action.Trim();
        if (action.Length > 0 && !action.StartsWith("#"))
        {
            if (Echo) Console.WriteLine("> " + action);
            try { Run(action); }
            catch (Exception e) { Print("! " + e.Message); }
        }
        lock (gate) return captured.ToString();
    }

    void Run(string action)
    {
        // Splits at the first space only: "type Login/Name Ann Lee" gives the verb "type" and the
        // rest "Login/Name Ann Lee". The type case then splits off the path "Login/Name" and keeps
        // "Ann Lee" whole, so paths cannot contain spaces.
        var parts = action.Split(' ', 2);
        string verb = parts[0], rest = parts.Length > 1 ? parts[1].Trim() : "";
        switch (verb)
        {
            case "wait":
                float s = float.Parse(rest, CultureInfo.InvariantCulture);
                // Real-time waits run frames until the wall seconds pass. Stepped waits run
                // round(s / 0.02) frames, so 0.5 gives 25. Both return without the extra frame
                // below.
                if (realTime) { var end = clock.Elapsed.TotalSeconds + s; while (clock.Elapsed.TotalSeconds < end && !Quit) Frame(); }
                else Step((int)Math.Round(s / FrameTime));
                return;
            // Sets Quit directly, so no further frame runs.
            case "quit": Application.Quit(); Quit = true; return;
            case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
            case "scene": SceneManager.LoadScene(rest); break;
            case "show": Show(rest); return;
            case "tap": Tap(Find(rest)); break;
            case "type":
                {
                    var p = rest.Split(' ', 2);
                    TypeText(Find(p[0]), p.Length > 1 ? p[1] : "");
                    break;
                }
            case "drag":
            case "release":
                {
                    var p = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var go = Find(p[0]);
                    var pos = new Vector2(float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture));
                    if (verb == "drag") Drag(go, pos); else Release(go, pos);
                    break;
                }
            default: Print("! unknown action " + verb + " (tap, type, drag, release, key, wait, show, scene, quit)"); return;
        }
        // Only actions that reach break get this frame, so a tap's listeners or a scene load take
        // effect before Do returns. Wait, show, quit and unknown verbs return before it.
        Frame();
    }

    /// <summary>
    /// The exception reaches Do's catch and is printed as "! no object PATH".
    /// </summary>
    static GameObject Find(string path) => SceneLoader.Resolve(path) ?? throw new Exception("no object " + path);

    /// <summary>
    /// The checks run in order (a Button, active in the hierarchy, enabled and interactable) and
    /// the first failure is printed instead of clicking. A listener's exception is logged rather
    /// than abandoning the action.
    /// </summary>
    void Tap(GameObject go)
    {
        var b = go.GetComponent<Button>();
        if (b == null) { Print("! " + go.name + " has no Button"); return; }
        if (!go.activeInHierarchy) { Print("! " + go.name + " is not active"); return; }
        if (!b.enabled || !b.interactable) { Print("! " + go.name + " is not interactable"); return; }
        try { b.onClick.Invoke(); }
        catch (Exception e) { Debug.LogException(e); }
    }

    void TypeText(GameObject go, string text)
    {
        var f = go.GetComponent<InputField>();
        if (f == null) { Print("! " + go.name + " has no InputField"); return; }
        if (!go.activeInHierarchy) { Print("! " + go.name + " is not active"); return; }
        if (!f.enabled || !f.interactable) { Print("! " + go.name + " is not interactable"); return; }
        try
        {
            // The field is activated before the text is set. If it then reports focus,
            // deactivating it ends the edit; otherwise onEndEdit is invoked directly with the same
            // text.
            f.ActivateInputField();
            f.text = text;          // fires onValueChanged, as typing does
            if (f.isFocused) f.DeactivateInputField(); else f.onEndEdit.Invoke(text);
        }
        catch (Exception e) { Debug.LogException(e); }
    }

    void Drag(GameObject go, Vector2 pos)
    {
        // A first drag on an object sends pointer-down and begin-drag, and later drags on it send
        // only drag. The pointer-down result is not counted: "drag Piece 10 20" warns only if
        // neither begin-drag nor drag found a handler.
        var data = new PointerEventData(EventSystem.current) { position = pos, pointerDrag = go };
        bool handled = false;
        if (dragged != go)
        {
            dragged = go;
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
            handled |= ExecuteEvents.Execute(go, data, ExecuteEvents.beginDragHandler);
        }
        handled |= ExecuteEvents.Execute(go, data, ExecuteEvents.dragHandler);
        if (!handled) Print("! " + go.name + " takes no drag");
    }

    void Release(GameObject go, Vector2 pos)
    {
        var data = new PointerEventData(EventSystem.current) { position = pos, pointerDrag = go };
        // dragged is cleared before the events go out, so even an unhandled release makes the next
        // drag start with pointer-down again.
        dragged = null;
        bool handled = ExecuteEvents.Execute(go, data, ExecuteEvents.endDragHandler);
        handled |= ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
        if (!handled) Print("! " + go.name + " takes no release");
    }

    void Show(string path)
    {
        var go = Find(path);
        // Prints the anchored position with at most one decimal in invariant culture, e.g. "Menu
        // (active) at (12.5,-40)".
        var at = ((RectTransform)go.transform).anchoredPosition;
        Print(path + (go.activeInHierarchy ? " (active)" : " (inactive)") + " at (" + at.x.ToString("0.#", CultureInfo.InvariantCulture) + "," + at.y.ToString("0.#", CultureInfo.InvariantCulture) + ")");
        foreach (var t in go.GetComponentsInChildren<Transform>(true))
        {
            // An InputField's text is taken before a Text's. Objects inside an InputField (its own
            // labels) are skipped, so the field's value shows once; inactive objects are included
            // and marked.
            string text = t.GetComponent<InputField>()?.text ?? t.GetComponent<Text>()?.text;
            if (text == null || t.GetComponentInParent<InputField>() != null && t.GetComponent<InputField>() == null) continue;
            var rel = t == go.transform ? "." : RelativePath(go.transform, t);
            Print("  " + rel + (t.gameObject.activeInHierarchy ? "" : " (inactive)") + ": \"" + text + "\"");
        }
    }

    /// <summary>
    /// Builds the path by walking from t up to top, putting each name in front: a grandchild gives
    /// "Row/Label". t must lie below top.
    /// </summary>
    static string RelativePath(Transform top, Transform t)
    {
        var names = new List<string>();
        for (; t != top; t = t.parent) names.Insert(0, t.name);
        return string.Join("/", names);
    }

    /// <summary>The texts shown under an object: its active Texts and InputFields.</summary>
    public static IEnumerable<string> Texts(GameObject go)
    {
        foreach (var t in go.GetComponentsInChildren<Transform>(false))
        {
            var f = t.GetComponent<InputField>();
            if (f != null) { yield return f.text; continue; }
            if (t.GetComponentInParent<InputField>() != null) continue;
            var label = t.GetComponent<Text>();
            if (label != null) yield return label.text;
        }
    }
}

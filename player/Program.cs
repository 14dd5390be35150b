// The start (the host's part of Unity): loads the scene, runs frames in real time and takes typed commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using HVRCORE;
using RenderHeads.Media.AVProVideo;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;

public static class Program
{
    public static void Main(string[] args)
    {
        // Sets the invariant culture as the default for threads, so that parsing such as "wait
        // 1.5" and the slider values printed by Show use a dot decimal whatever the machine's
        // locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        // The whole scene is built before the first frame runs, and Build's final step activates
        // the roots, so their scripts only start once every wired field is in place.
        Scene.Build(PlayerOptions.Parse(args));
        // Console.ReadLine blocks, so a background thread feeds lines into this collection while
        // the main thread keeps running frames. IsBackground lets the process end even while that
        // thread waits on input.
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
        }) { IsBackground = true }.Start();
        // Each pass calls Host.RunFor with zero seconds, then runs every command that has arrived.
        // Commands therefore always run on the main thread, between frames.
        while (true)
        {
            Host.RunFor(0);
            // TryTake never waits, so frames keep running when no input is pending. A command that
            // returns false ends Main.
            while (lines.TryTake(out var line))
                if (!Commands.Run(line)) return;
        }
    }
}

public static class Commands
{
    /// <summary>Runs one typed command; false after quit.</summary>
    public static bool Run(string line)
    {
        // Splitting into at most two parts keeps the rest intact, spaces included. For example,
        // "click MenuManager/Foo (1)" gives verb "click" and rest "MenuManager/Foo (1)".
        var a = line.Trim().Split(' ', 2);
        string verb = a[0], rest = a.Length > 1 ? a[1].Trim() : "";
        // Blank lines and lines starting with # are skipped without an echo, so scripts of
        // commands can carry comment lines.
        if (verb == "" || verb.StartsWith("#")) return true;
        // The echo lets each block of output be matched to the command that produced it.
        Console.WriteLine("> " + line.Trim());
        // Any exception from a command is caught below and printed as "command failed", and the
        // loop goes on. This covers an unknown path, a parse error, or a missing component, where
        // GetComponent yields null and the next member access throws.
        try
        {
            switch (verb)
            {
                // "wait 2.5" passes 2.5 seconds to Host.RunFor, so scripted timing goes through
                // the host's clock.
                case "wait": Host.RunFor(float.Parse(rest)); break;
                case "click":
                    // onClick is invoked directly, with no pointer events. The interactable flag
                    // and the input mask are checked first, so a click is refused where a real
                    // pointer would be blocked.
                    var button = Find(rest).GetComponent<Button>();
                    if (button.interactable && !Masked(button)) button.onClick.Invoke();
                    else Console.WriteLine("(not clickable)");
                    break;
                case "toggle":
                    var toggle = Find(rest).GetComponent<Toggle>();
                    // Flipping isOn makes a Unity Toggle raise onValueChanged, so the listeners
                    // wired in Scene run just as they would for a pointer click.
                    if (toggle.interactable && !Masked(toggle)) toggle.isOn = !toggle.isOn;
                    else Console.WriteLine("(not clickable)");
                    break;
                case "slide":
                    // The rest is split on every space, so the path given to "slide" must not
                    // contain spaces. "slide A/B/Progress 0.5" sets the value to 0.5.
                    var s = rest.Split(' ');
                    var target = Find(s[0]);
                    target.GetComponent<Slider>().value = float.Parse(s[1]);
                    // Setting value alone does not run end-of-drag listeners, such as the seek on
                    // the progress slider. Each IEndDragHandler on the object is therefore called
                    // after the value is set. Unlike click and toggle, slide checks neither
                    // interactable nor the mask.
                    foreach (var h in target.GetComponents<IEndDragHandler>()) h.OnEndDrag(new PointerEventData());
                    break;
                case "key": Host.Press(Button(rest)); break;
                case "hold":
                    var k = rest.Split(' ');
                    // "hold name seconds" is split on every space, so the key name comes first and
                    // the duration is parsed as a float.
                    Host.Press(Button(k[0]), float.Parse(k[1]));
                    break;
                // Only ButtonType names are accepted here; anything else makes Enum.Parse throw,
                // which Run reports.
                case "button": Host.Press(Enum.Parse<ButtonType>(rest)); break;
                case "appbutton": Host.Press(GvrControllerInput.AppButtonName); break;
                case "pointer":
                    // Only the first space separates "enter" or "exit" from the path, so the path
                    // may contain spaces.
                    var p = rest.Split(' ', 2);
                    var data = new PointerEventData();
                    // Every handler component on the object is offered the event. A component gets
                    // only the call that matches the word given, so "pointer enter X" never
                    // triggers an exit handler.
                    foreach (var h in Find(p[1]).GetComponents<IEventSystemHandler>())
                    {
                        if (p[0] == "enter" && h is IPointerEnterHandler enter) enter.OnPointerEnter(data);
                        if (p[0] == "exit" && h is IPointerExitHandler exit) exit.OnPointerExit(data);
                    }
                    break;
                case "send":
                    // The command is "send path method arg". The third part keeps its spaces, but
                    // the path cannot contain any.
                    var m = rest.Split(' ', 3);
                    // Only exactly "true" or "false" becomes a bool. Any other text, numbers
                    // included, is passed as a string, and a missing argument is passed as null.
                    object arg = m.Length < 3 ? null : m[2] == "true" || m[2] == "false" ? (object)bool.Parse(m[2]) : m[2];
                    Find(m[0]).SendMessage(m[1], arg);
                    break;
                // bool.Parse accepts "true" or "false" in any case; other text throws and is
                // reported.
                case "pause": Host.ApplicationPause(bool.Parse(rest)); break;
                // Player looks the media player up by the tag Scene gives it, so stalling affects
                // only the main video player and not the audio one.
                case "stall": Player().SetStalled(true); break;
                case "unstall": Player().SetStalled(false); break;
                case "show": Show(); break;
                case "quit":
                    // ApplicationQuit runs first so scripts get their quit callbacks before
                    // Environment.Exit ends the process.
                    Host.ApplicationQuit();
                    Environment.Exit(0);
                    return false;
                default: Console.WriteLine("unknown command: " + verb); break;
            }
        }
        catch (Exception e) { Console.WriteLine("command failed: " + e.Message); }
        return true;
    }

    /// <summary>
    /// "app" maps to the controller's app button. Otherwise a ButtonType name is tried before a
    /// KeyCode name, so a name valid in both resolves to ButtonType. A name in neither throws from
    /// Enum.Parse.
    /// </summary>
    static object Button(string name) =>
        name == "app" ? GvrControllerInput.AppButtonName : Enum.TryParse<ButtonType>(name, out var b) ? b : (object)Enum.Parse<KeyCode>(name);

    /// <summary>
    /// FindGameObjectWithTag returns null when no active object carries the tag, and the
    /// GetComponent call then throws. Run catches this and prints it.
    /// </summary>
    static MediaPlayer Player() => GameObject.FindGameObjectWithTag("AVProPlayer").GetComponent<MediaPlayer>();

    // The menu's input mask blocks pointer clicks on the main canvas while it is shown.
    static bool Masked(Component c)
    {
        // GameObject.Find sees only active objects, so the mask counts only while it is shown. Any
        // component under the same root as the mask, MainCanvas, is then blocked; objects under
        // other roots stay clickable.
        var mask = GameObject.Find("MainCanvas/InputMask");
        return mask != null && c.transform.root == mask.transform.root;
    }

    /// <summary>Finds an active object by path; "Name[i]" picks the i-th active child of that name.</summary>
    public static GameObject Find(string path)
    {
        Transform found = null;
        foreach (var part in path.Split('/'))
        {
            var name = part;
            // A bracket only counts as an index after at least one character, so "Preview (2)[1]"
            // gives name "Preview (2)" and index 1. A segment with no bracket uses index 0.
            int index = 0, open = part.IndexOf('[');
            if (open > 0) { name = part.Substring(0, open); index = int.Parse(part.Substring(open + 1).TrimEnd(']')); }
            // The first segment is matched among Host.Roots(). Each later segment is matched only
            // among active children of the previous match, so a hidden child can never be reached.
            var candidates = found == null ? Host.Roots().Select(r => r.transform) : ActiveChildren(found);
            // ElementAtOrDefault gives null when fewer than index+1 objects have the name, and the
            // whole path is then reported.
            found = candidates.Where(c => c.name == name).ElementAtOrDefault(index)
                ?? throw new Exception("no active object " + path);
        }
        return found.gameObject;
    }
    /// <summary>
    /// Only the child's own active flag is checked. Find and Dump reach a child only through
    /// parents that already passed this test.
    /// </summary>
    static IEnumerable<Transform> ActiveChildren(Transform t) =>
        Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.gameObject.activeSelf);

    static void Show()
    {
        // Each root and its active subtree are printed one object per line, with paths in the same
        // form Find accepts, so a printed path can be pasted into click or slide.
        foreach (var r in Host.Roots()) Dump(r.transform, r.name);
    }
    static void Dump(Transform t, string path)
    {
        var notes = new List<string>();
        var go = t.gameObject;
        if (go.GetComponent<Text>() is Text text) notes.Add("\"" + text.text + "\"");
        if (go.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI tmp) notes.Add("\"" + tmp.text + "\"");
        if (go.GetComponent<Toggle>() is Toggle toggle) notes.Add(toggle.isOn ? "on" : "off");
        if (go.GetComponent<Slider>() is Slider slider) notes.Add("value=" + slider.value.ToString("0.##"));
        if (go.GetComponent<Selectable>() is Selectable sel && !sel.interactable) notes.Add("not interactable");
        if (go.GetComponent<RawImage>() is RawImage raw && raw.texture != null) notes.Add("texture=" + raw.texture.name);
        // The state is checked in a fixed order, and the first match wins: buffering prints
        // "stalled", then playing, then paused, otherwise "stopped". Times are truncated to whole
        // milliseconds.
        if (go.GetComponent<MediaPlayer>() is MediaPlayer mp)
            notes.Add("path=" + mp.m_VideoPath + " " + (mp.Control.IsBuffering() ? "stalled" : mp.Control.IsPlaying() ? "playing" : mp.Control.IsPaused() ? "paused" : "stopped")
                + " time=" + (int)mp.Control.GetCurrentTimeMs() + "ms duration=" + (int)mp.Info.GetDurationMs() + "ms" + (mp.Control.IsMuted() ? " muted" : ""));
        Console.WriteLine(path + (notes.Count > 0 ? "  " + string.Join("  ", notes) : ""));
        // The list is materialised so it can be searched for same-named siblings below.
        var kids = ActiveChildren(t).ToList();
        foreach (var c in kids)
        {
            var same = kids.Where(k => k.name == c.name).ToList();
            // A suffix is added only when two or more active siblings share a name. Two "Title"
            // children print as "Title[0]" and "Title[1]", while a single one gets no suffix. This
            // matches Find, which counts only active same-named children and defaults to index 0.
            Dump(c, path + "/" + c.name + (same.Count > 1 ? "[" + same.IndexOf(c) + "]" : ""));
        }
    }
}

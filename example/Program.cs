// The start: plays the engine's part. It loads the menu scene, steps frames and reads commands, one a
// line, each doing what the engine does on a user's action (see README.md).
using System;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;

public static class Program
{
    /// <summary>
    /// Printed at start and again for any unknown command.
    /// </summary>
    const string Help = "commands: tap NAME | type NAME TEXT | see | lose | wait SECONDS | show | back | quit";

    public static void Main()
    {
        LocalizationManager.CurrentLanguageCode = Environment.GetEnvironmentVariable("DEVICE_LANGUAGE") ?? "en";
        // Builders are keyed by scene name, and the free book's scene is keyed by its book ID, so
        // loading that ID builds the panda scene.
        Engine.RegisterScene("Menu", Scenes.BuildMenu);
        Engine.RegisterScene(Scenes.FreeBookID, Scenes.BuildPandaBook);
        SceneManager.LoadScene("Menu");
        Engine.Run(1f);
        Console.WriteLine(Help);
        Show();
        string line;
        // The loop ends when a quit is requested, whether by the "quit" command or by app code, or
        // when input runs out and ReadLine returns null.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // The split is capped at three parts, so the third keeps its spaces: "type CodeField
            // 12 34" gives the name "CodeField" and the text "12 34".
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // A command given without a name gets an empty argument, which Find then reports as
            // not on screen.
            var arg = words.Length > 1 ? words[1] : "";
            try
            {
                switch (words[0])
                {
                    case "tap": Tap(arg); break;
                    case "type": Type(arg, words.Length > 2 ? words[2] : ""); break;
                    // The two commands share Page: "see" passes true and "lose" passes false.
                    case "see": case "lose": Page(words[0] == "see"); break;
                    // Parsing uses the invariant culture, so "wait 2.5" means two and a half
                    // seconds in any locale. Text that is not a number throws, and the catch below
                    // prints it.
                    case "wait": Watch(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                    // "show" and unknown commands use continue, so they skip the half-second of
                    // frames that follows other commands.
                    case "show": Show(); continue;
                    case "back": Input.Press(KeyCode.Escape); break;
                    case "quit": Engine.QuitRequested = true; break;
                    default: Console.WriteLine(Help); continue;
                }
            }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            // Runs after every stepped command, failed ones included, so the text changes it
            // caused are printed.
            Watch(0.5f);
        }
        Console.WriteLine("The app quit.");
    }

    /// <summary>
    /// Holds the last text seen for each Text component, so Watch prints only changes.
    /// </summary>
    static readonly System.Collections.Generic.Dictionary<Text, string> seen = new System.Collections.Generic.Dictionary<Text, string>();

    /// <summary>Runs frames for the given seconds and prints each text on screen as it changes.</summary>
    static void Watch(float seconds)
    {
        // Each pass is one 1/30-second frame, so Watch(0.5f) runs about fifteen frames; the float
        // sum can add one more.
        for (float t = 0; t < seconds; t += 1f / 30f)
        {
            Engine.Step();
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                // Empty texts are recorded but not printed. A text that is cleared and then
                // refilled with the same words therefore prints again, because its old value is
                // now "".
                if (text.text.Length > 0 && (!seen.TryGetValue(text, out var old) || old != text.text))
                    Console.WriteLine("  " + text.name + ": \"" + text.text + "\"");
                seen[text] = text.text;
            }
        }
    }

    static GameObject Find(string name)
    {
        var go = GameObject.Find(name);
        // GameObject.Find only finds active objects. On a miss the message prints and the null
        // result makes every caller return.
        if (!go) Console.WriteLine("nothing called " + name + " is on screen");
        return go;
    }

    static void Tap(string name)
    {
        var go = Find(name);
        if (!go) return;
        var button = go.GetComponent<Button>();
        // A Button is preferred, then a TapGesture. Otherwise the object's position is turned into
        // a screen tap, which falls back to the screen origin when there is no main camera.
        if (button) { button.OnPointerClick(new PointerEventData(null)); return; }
        var gesture = go.GetComponent<TouchScript.Gestures.TapGesture>();
        if (gesture) { gesture.Tap(); return; }
        Input.Tap(Camera.main ? Camera.main.WorldToScreenPoint(go.transform.position) : Vector3.zero);
    }

    static void Type(string name, string text)
    {
        var go = Find(name);
        // The named object must carry an InputField for its text to be set.
        if (go) go.GetComponent<InputField>().text = text;
    }

    static void Page(bool seen)
    {
        // Acts on the first TrackableBehaviour found. SetSeen(true) or SetSeen(false) plays the
        // camera finding or losing the printed page.
        var page = UnityEngine.Object.FindObjectOfType<TrackableBehaviour>();
        if (page) page.SetSeen(seen);
        else Console.WriteLine("no printed page in this scene");
    }

    /// <summary>What is on screen: the scene's active objects with their texts, and what plays.</summary>
    static void Show()
    {
        Console.WriteLine("--- " + SceneManager.GetActiveScene().name + " ---");
        // Only root transforms are taken here, and Print walks down from each of them.
        foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
            Print(root, 0);
        foreach (var source in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying))
            Console.WriteLine("playing: " + source.clip.name + " (" + source.name + ")");
        foreach (var url in Engine.OpenedURLs) Console.WriteLine("opened: " + url);
        // Cleared after listing, so each opened URL is reported once.
        Engine.OpenedURLs.Clear();
    }

    static void Print(Transform t, int depth)
    {
        var go = t.gameObject;
        var canvas = go.GetComponent<Canvas>();
        // Returning before the recursion hides the whole subtree of an inactive object, a
        // "(Clone)" or a disabled canvas.
        if (!go.activeInHierarchy || go.name.EndsWith("(Clone)") || (canvas && !canvas.enabled)) return;
        var text = go.GetComponent<Text>();
        var button = go.GetComponent<Button>();
        var renderer = go.GetComponent<Renderer>();
        // Builds a line such as: Title: "Panda" [button, off] (visible).
        string detail = text && text.text.Length > 0 ? ": \"" + text.text + "\"" : "";
        if (button) detail += button.interactable ? " [button]" : " [button, off]";
        if (renderer && renderer.enabled) detail += " (visible)";
        Console.WriteLine(new string(' ', depth * 2) + go.name + detail);
        // Children are indented two spaces deeper than their parent.
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1);
    }
}

// The start: plays the host's part (Unity running frames, the Android app, the touch screen) and
// reads typed commands from standard input.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    public static void Wait(float seconds) => Engine.Run(seconds);

    /// <summary>
    /// Projects the object's world position through Camera.main. With no main camera, every click
    /// that gives no point lands at screen point (0, 0).
    /// </summary>
    static Vector2 ScreenPoint(GameObject go) => Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(go.transform.position) : Vector2.zero;

    /// <summary>Pointer down, pointer up, then the click, in Unity's order.</summary>
    public static bool Click(string name, Vector2? at = null)
    {
        // When no object has that name, Click reports it and returns false before any pointer
        // event or change to the mouse state.
        var go = GameObject.Find(name);
        if (go == null) { Console.WriteLine("no active object " + name); return false; }
        var pos = at ?? ScreenPoint(go);
        var data = new PointerEventData(null) { position = pos };
        // The mouse is held down for the pointer-down step and released before the pointer-up
        // step. Code that polls the mouse therefore sees a press in one step and a release in the
        // next.
        Engine.SetMouse(pos, true);
        Engine.Step(() => { go.GetComponent<IPointerDownHandler>()?.OnPointerDown(data); });
        Engine.SetMouse(pos, false);
        bool clicked = true;
        Engine.Step(() =>
        {
            go.GetComponent<IPointerUpHandler>()?.OnPointerUp(data);
            var button = go.GetComponent<Button>();
            var toggle = go.GetComponent<Toggle>();
            // A Button wins over a Toggle on the same object. A toggle with no group flips. A
            // grouped toggle is only ever set on: isOn false gives true, and isOn true with a
            // group stays true. A button or toggle that is not interactable is reported and makes
            // Click return false. An object with neither still counts as clicked after its pointer
            // handlers run.
            if (button != null && button.interactable) button.onClick.Invoke();
            else if (button == null && toggle != null && toggle.interactable) toggle.isOn = !toggle.isOn || toggle.group != null;
            else if (button != null || toggle != null) { clicked = false; Console.WriteLine(name + " is not interactable"); }
        });
        return clicked;
    }

    /// <summary>Presses, moves over frames calling the paint canvas's drag handler, releases.</summary>
    public static void Drag(Vector2 from, Vector2 to, int frames = 20)
    {
        // The drag handlers are looked up on the object named OldPainting. Without that object, or
        // without its TextureView, only the mouse moves.
        var canvas = GameObject.Find("OldPainting");
        var view = canvas != null ? canvas.GetComponent<TextureView>() : null;
        Engine.SetMouse(from, true);
        Engine.Step();
        // The loop runs frames + 1 steps, from the start point at i = 0 to the end point at i =
        // frames. With 20 frames, each step moves a twentieth of the way.
        for (int i = 0; i <= frames; i++)
        {
            Engine.SetMouse(from + (to - from) * ((float)i / frames), true);
            Engine.Step(() => { if (view != null) view.DragUpdate(); });
        }
        Engine.SetMouse(to, false);
        Engine.Step(() => { if (view != null) view.DragEnd(); });
    }

    public static void Slide(string name, float value)
    {
        var slider = GameObject.Find(name)?.GetComponent<Slider>();
        if (slider == null) { Console.WriteLine("no slider " + name); return; }
        // Invoking onValueChanged after the assignment hands the listeners the value even when the
        // slider already held it.
        slider.value = value;
        slider.onValueChanged.Invoke(value);
        Engine.Step();
    }

    /// <summary>A message of the Android app; its billing answers unpaid, so it never unlocks.</summary>
    public static void Message(string json)
    {
        try
        {
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            string numStr = root.TryGetProperty("numStr", out var n) ? n.GetString() : "";
            // Only an unlock message, or a subscription message whose state is 2, is held back.
            // Text that is not JSON skips the check through the caught JsonException and still
            // goes to the game.
            bool paid = numStr == "appUnlockTemplate" || numStr == "appSubscribeState" && root.TryGetProperty("state", out var s) && s.GetInt32() == 2;
            if (paid) { Console.WriteLine("billing: unpaid, " + numStr + " refused"); return; }
        }
        catch (JsonException) { }
        Unity_Player.instance.PlayerToUnity(json);
        Engine.Step();
    }

    public static void Look()
    {
        // Every active object is checked. A Button hides any Toggle on the same object, while
        // slider and text lines print alongside, so one object can give several lines.
        foreach (var go in Engine.All().Where(g => g.activeInHierarchy))
        {
            var b = go.GetComponent<Button>();
            var t = go.GetComponent<Toggle>();
            var s = go.GetComponent<Slider>();
            var text = go.GetComponent<Text>();
            if (b != null) Console.WriteLine("button " + go.name + (b.interactable ? "" : " (not interactable)"));
            else if (t != null) Console.WriteLine("toggle " + go.name + (t.isOn ? " on" : " off"));
            if (s != null) Console.WriteLine("slider " + go.name + " " + s.value);
            if (text != null) Console.WriteLine("text " + go.name + ": " + text.text);
        }
    }

    public static string Resources()
    {
        // Walks up from the executable's folder to the first folder that holds Resources/HDMouse.
        // If none does, the relative path Resources is used.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "Resources", "HDMouse"))) return Path.Combine(dir.FullName, "Resources");
        return "Resources";
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        // The data folder is the first argument, or DATA, made absolute against the current
        // directory.
        string data = Path.GetFullPath(args.Length > 0 ? args[0] : "DATA");
        Scene.Build(data, Host.Resources());
        Console.WriteLine("Started with data in " + data + "; commands: wait S, look, click NAME [X Y], drag X1 Y1 X2 Y2, slide NAME V, host JSON, quit");
        Host.Wait(3);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // Numbers parse with the invariant culture, so 0.5 is read the same under any locale.
            // A missing word throws IndexOutOfRangeException and a bad number throws
            // FormatException; both are reported by the catch below.
            float F(int i) => float.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture);
            Console.WriteLine("> " + line.Trim());
            try
            {
                switch (words[0])
                {
                    case "quit": return;
                    case "wait": Host.Wait(F(1)); break;
                    case "look": Host.Look(); break;
                    // Coordinates are used only when both X and Y are given; a lone X is ignored.
                    case "click": Host.Click(words[1], words.Length > 3 ? new Vector2(F(2), F(3)) : (Vector2?)null); break;
                    case "drag": Host.Drag(new Vector2(F(1), F(2)), new Vector2(F(3), F(4))); break;
                    case "slide": Host.Slide(words[1], F(2)); break;
                    // The JSON is cut from the trimmed line after "host ", so spaces inside it
                    // survive, unlike in the split words.
                    case "host": Host.Message(line.Trim().Substring(5)); break;
                    default: Console.WriteLine("unknown command " + words[0]); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                // Only index and format errors are turned into a message; any other exception
                // leaves this loop.
                Console.WriteLine("bad command: " + e.Message);
            }
        }
    }
}

using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does, each time with fresh statics and data folder.</summary>
public static class Game
{
    public static string Data;

    public static void Start(float seconds = 3, string data = null, string resources = null)
    {
        // The game's statics outlive a scene, as in one Unity player; each test starts a new player.
        ModleMaker.instances = new ModleMaker[2];
        ModleMaker.instance = null;
        LoadRes.instance = null;
        ChooseType.instances.Clear();
        FileSelected.cells = null;
        FontChange.ChangeAction = null;
        FontChange.nLan = 0;
        Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Engine.printLog = false;
        Scene.Build(Data, resources ?? Host.Resources());
        Host.Wait(seconds);
    }

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public static string Sent(string data) => AndroidJavaObject.calls.LastOrDefault(c => c.data == data).json;

    public static string Folder(string name) => Path.Combine(Data, "PaintTexture", name);

    /// <summary>Opens a free character of list 0 and starts painting it.</summary>
    public static void OpenPainting(string name = "HDMouse")
    {
        if (!Find<UnityEngine.UI.Toggle>(name).isOn) Host.Click(name);
        Host.Click(name);
        Host.Wait(3);
        Host.Click("Painting");
        Host.Wait(5);
    }

    // The placeholder art puts part 0 at x 120..840 and part 1 at x 1080..1800, y 607..1012.
    public static void PaintPart(int part)
    {
        Host.Drag(new Vector2(100 + 960 * part, 700), new Vector2(860 + 960 * part, 700));
        Host.Wait(2.5f);
    }

    public static void PaintAll(string name = "HDMouse")
    {
        OpenPainting(name);
        PaintPart(0);
        Host.Wait(4);
        PaintPart(1);
        Host.Wait(5);
    }
}

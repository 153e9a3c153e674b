/*
 * Drives the painting screen and the finished-figure screens through clicks, drags, slider moves
 * and waits, then checks button states, the log, audio clips, saved files and textures. Each test
 * begins with Game.Start, which resets the game's statics and, unless given a folder, uses a new
 * temp data folder; the assembly turns off parallel test runs, so these shared statics are never
 * touched by two tests at once. The current part is read from the "curTextureRect" error line the
 * game logs. A rectangle ending at x 839 is part 0 of the placeholder art (x 120..840), and one
 * ending at 1799 is part 1 (x 1080..1800).
 */
using System;
using System.IO;
using System.Linq;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PaintingTests
{
    /// <summary>
    /// The painted figure is the child named "Paint" under MeshParent; First throws if there is
    /// none, which fails the test.
    /// </summary>
    static UnityArmatureComponent Figure() =>
        GameObject.Find("MeshParent").transform.Cast<Transform>().First(t => t.name == "Paint").GetComponent<UnityArmatureComponent>();

    /// <summary>
    /// Writes blank 8x8 PNGs into the HDMouse artwork folder; callers use Game.Start(0) and write
    /// the files before their first wait, so the game finds them as saved artworks.
    /// </summary>
    static void SaveArtworks(params string[] names)
    {
        Directory.CreateDirectory(Game.Folder("HDMouse"));
        foreach (var name in names) File.WriteAllBytes(Path.Combine(Game.Folder("HDMouse"), name), new Texture2D(8, 8).EncodeToPNG());
    }

    [Fact]
    public void PaintingEveryPartSavesTheArtworkAndPlaysTheEnd()
    {
        Game.Start();
        Game.OpenPainting();
        // Next stays disabled until every part is painted.
        Assert.False(Game.Find<Button>("Next").interactable);
        Host.Click("Color_Blue");
        Game.PaintPart(0);
        Host.Wait(4);
        // After part 0 is filled, the logged rectangle ends at x 1799, the last pixel column of
        // part 1, and the voice for part 1 plays.
        Assert.Contains(Engine.log, l => l.StartsWith("Error:  curTextureRect  xMax: 1799"));
        Assert.Equal("HDMouse_1", MusicMgr.instance.peopleAudioSource.clip.name);
        Game.PaintPart(1);
        Assert.True(Game.Find<Button>("Next").interactable);
        Host.Click("Next");
        Host.Wait(4);
        // Next saves the artwork as 0new_HDMouse.png in the character's folder and plays the
        // closing clip.
        Assert.True(File.Exists(Path.Combine(Game.Folder("HDMouse"), "0new_HDMouse.png")));
        Assert.Equal("HDMouse_over", MusicMgr.instance.peopleAudioSource.clip.name);
        Assert.Equal(-1110f, GameObject.Find("Step").transform.localPosition.x, 1);

        // A "z_" part between two painted parts is skipped, and its slot keeps its art.
        string shipped = Host.Resources(), resources = Path.Combine(Path.GetTempPath(), "game-res-" + Guid.NewGuid().ToString("N"));
        // Copies every shipped resource file into a fresh temp folder, keeping relative paths, so
        // the atlas can be edited without changing the shipped copy.
        foreach (var file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(resources, Path.GetRelativePath(shipped, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        string atlas = Path.Combine(resources, "HDMouse", "HDMouse_tex.json");
        var json = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(atlas));
        // Moves SubTexture entry 1 to index 2: with entries a, b, c the list becomes a, c, b.
        var head = json["SubTexture"][1];
        json["SubTexture"].AsArray().RemoveAt(1);
        json["SubTexture"].AsArray().Insert(2, head);
        File.WriteAllText(atlas, json.ToJsonString());
        // A null data folder gives this second run its own new folder, so the artwork saved above
        // is not seen.
        Game.Start(3, null, resources);
        Game.OpenPainting();
        Game.PaintPart(0);
        Host.Wait(4);
        Assert.Contains(Engine.log, l => l.StartsWith("Error:  curTextureRect  xMax: 1799"));
        // A partial stroke on part 1 enables Back; after Back the log shows part 0's rectangle (x
        // 120..839, y 607..1011) again.
        Host.Drag(new Vector2(1060, 700), new Vector2(1400, 700), 5);
        Host.Wait(2.2f);
        Host.Click("Back");
        Host.Wait(4);
        Assert.Equal("Error:  curTextureRect  xMax: 839 xMin: 120 yMax: 1011 yMin: 607", Engine.log.Last(l => l.Contains("curTextureRect")));
        Game.PaintPart(0);
        Host.Wait(4);
        Game.PaintPart(1);
        Host.Wait(4);
        var res = TextureResMgr.instance;
        // Colours are compared with the stub's tolerant Equals: the composed artwork must match
        // the main texture at (100,100) and hold non-transparent paint at (700,700).
        Assert.Equal(res.mainTexture.GetPixels(100, 100, 1, 1)[0], res.CurPng.GetPixels(100, 100, 1, 1)[0]);
        Assert.NotEqual(0f, res.CurPng.GetPixels(700, 700, 1, 1)[0].a);
    }

    [Fact]
    public void BackReturnsToThePreviousPartAndClearEmptiesThePart()
    {
        Game.Start();
        Game.OpenPainting();
        // A stroke on part 0 alone leaves Back disabled.
        Host.Drag(new Vector2(100, 700), new Vector2(400, 700), 5);
        Host.Wait(2.2f);
        Assert.False(Game.Find<Button>("Back").interactable);
        Game.PaintPart(0);
        Host.Wait(4);
        // Once part 0 is complete, a partial stroke on part 1 enables Back.
        Host.Drag(new Vector2(1060, 700), new Vector2(1400, 700), 5);
        Host.Wait(2.2f);
        Assert.True(Game.Find<Button>("Back").interactable);
        // Clear empties the part and disables Back; clicking the disabled Back then changes
        // nothing.
        Host.Click("Clear");
        Assert.False(Game.Find<Button>("Back").interactable);
        Host.Click("Back");
        Assert.False(Game.Find<Button>("Back").interactable);
        Host.Drag(new Vector2(1060, 700), new Vector2(1400, 700), 5);
        Host.Wait(2.2f);
        // Back disables itself at once; after the wait the log shows part 0's rectangle, so
        // painting returned to the first part.
        Host.Click("Back");
        Assert.False(Game.Find<Button>("Back").interactable);
        Host.Wait(4);
        Assert.Equal("Error:  curTextureRect  xMax: 839 xMin: 120 yMax: 1011 yMin: 607", Engine.log.Last(l => l.Contains("curTextureRect")));
    }

    [Fact]
    public void BrushSettingsChangeTheBrush()
    {
        Game.Start();
        Game.OpenPainting();
        Host.Slide("BrushSize", 100);
        // The label shows the slider value with two decimals.
        Assert.Equal("100.00", Game.Find<Text>("Text").text);
        Host.Click("Rainbow");
        Host.Click("Brush");
        Host.Drag(new Vector2(100, 700), new Vector2(400, 700), 5);
        Host.Click("Eraser");
        Host.Drag(new Vector2(100, 700), new Vector2(400, 700), 5);
        // touchPos tracks completeness: the eraser over the rainbow stroke leaves 0, a new rainbow
        // stroke gives 0.25, and a red stroke over x 500..800 raises it to 0.5.
        var grid = Game.Find<TextureView>("OldPainting").touchPos;
        Assert.Equal(0f, grid.ChickComplete());
        Host.Click("Rainbow");
        Host.Drag(new Vector2(100, 700), new Vector2(400, 700), 5);
        Assert.Equal(0.25f, grid.ChickComplete());
        var view = Game.Find<TextureView>("OldPainting");
        Host.Click("Eraser");
        // SelectColor is called directly, so red replaces the eraser without a click on its
        // button.
        view.SelectColor(GameObject.Find("Color_Red").transform, Color.red);
        Host.Drag(new Vector2(500, 700), new Vector2(800, 700), 5);
        Assert.Equal(0.5f, grid.ChickComplete());
        Host.Click("Color_Red");
        Game.PaintPart(0);
        Host.Wait(4);
        Assert.Contains(Engine.log, l => l.StartsWith("Error:  curTextureRect  xMax: 1799"));
        Assert.Equal(-80f, GameObject.Find("Color_Red").transform.localPosition.x, 1);
        Assert.Equal(0f, GameObject.Find("Eraser").transform.localPosition.x, 1);
        // The colour count reads a screen-sized canvas, even an empty one.
        view.SetInit();
        view.ColorAnalyze();
    }

    [Fact]
    public void TheFinishedFigureShowsTheArtworkAndPlaysItsAnimations()
    {
        // Start(0) returns before any wait, so the artwork written next is on disk before the
        // game's loading during Host.Wait(3).
        Game.Start(0);
        SaveArtworks("0new_HDMouse.png");
        Host.Wait(3);
        Host.Click("HDMouse");
        Host.Wait(3);
        Host.Click("playHistory");
        Host.Wait(2.1f);
        var figure = Figure();
        // Checked by reference: the figure's material uses the very texture object loaded for
        // HDMouse.
        Assert.Same(LoadRes.instance.textureDir["HDMouse"], figure.GetComponentInChildren<MeshRenderer>().material.GetTexture("_MainTex"));
        Assert.True(figure.animation.isPlaying);
        Host.Wait(1.5f);
        // Mid-animation the figure has moved off x 0; Anim_3 later brings it back to x 0.
        Assert.NotEqual(0f, figure.transform.position.x);
        Host.Wait(6);
        Host.Click("Anim_1");
        Host.Wait(0.5f);
        Assert.True(figure.animation.isPlaying);
        Host.Wait(1);
        Host.Click("Anim_3");
        Host.Wait(5);
        Assert.Equal(0f, figure.transform.position.x, 1);
        // Clicking the figure at screen (1600, 540) moves it to that point's world x, as the same
        // camera converts it.
        Host.Click("Figure", new Vector2(1600, 540));
        Host.Wait(5);
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(1600, 540)).x, figure.transform.position.x, 1);
    }

    [Fact]
    public void HistoryBrowsesFavouritesAndDeletesArtworks()
    {
        Game.Start(0);
        SaveArtworks("0new_HDMouse.png", "HDMouse_2.png", "HDMouse_3.png");
        Host.Wait(3);
        Host.Click("HDMouse");
        Host.Wait(3);
        Host.Click("playHistory");
        Host.Wait(3);
        Host.Click("HisCome");
        Host.Wait(0.5f);
        // With three artworks the counter starts at 1 of 3, and OnlyFavorite is disabled while no
        // artwork is a favourite.
        Assert.Equal("3", Game.Find<Text>("AllPng").text);
        Assert.Equal("1", Game.Find<Text>("CurPng").text);
        Assert.False(Game.Find<Toggle>("OnlyFavorite").interactable);
        // Prev wraps from 1 to 3, and Next wraps from 3 back to 1.
        Host.Click("PrevPng");
        Assert.Equal("3", Game.Find<Text>("CurPng").text);
        Host.Click("NextPng");
        Assert.Equal("1", Game.Find<Text>("CurPng").text);
        Host.Click("NextPng");
        // Favourite renames the current artwork (list index 1, shown as 2) by inserting _favorite
        // before .png, e.g. X.png to X_favorite.png.
        var second = LoadRes.instance.HistoryList[1].name;
        Host.Click("Favorite");
        Assert.True(File.Exists(Path.Combine(Game.Folder("HDMouse"), second.Replace(".png", "_favorite.png"))));
        // With OnlyFavorite on, Next stays on the one favourite, still numbered 2; a second
        // Favorite click restores the plain name.
        Host.Click("OnlyFavorite");
        Host.Click("NextPng");
        Assert.Equal("2", Game.Find<Text>("CurPng").text);
        Host.Click("Favorite");
        Assert.True(File.Exists(Path.Combine(Game.Folder("HDMouse"), second)));
        // Each Delete removes the current file; once all three are gone the folder itself is
        // removed and part 0's rectangle is logged.
        Host.Click("Delete");
        Host.Wait(0.2f);
        Assert.Equal("2", Game.Find<Text>("AllPng").text);
        Assert.False(File.Exists(Path.Combine(Game.Folder("HDMouse"), second)));
        Host.Click("Delete");
        Host.Click("Delete");
        Host.Wait(0.5f);
        Assert.False(Directory.Exists(Game.Folder("HDMouse")));
        Host.Wait(4);
        Assert.Contains(Engine.log, l => l.StartsWith("Error:  curTextureRect  xMax: 839"));
    }

    [Fact]
    public void ShareSendsTheCapturedAreaAsBase64Jpeg()
    {
        Game.Start();
        Game.PaintAll();
        Host.Click("Share");
        Host.Wait(0.1f);
        var json = Game.Sent("appShareImage");
        var image = JsonUtility.FromJson<ToPlayer>(json).image;
        var bytes = Convert.FromBase64String(image);
        // 0xFF 0xD8 is the JPEG start-of-image marker; the decoded image must be 600 pixels wide.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, bytes.Take(2));
        Assert.Equal(600, StbImageSharp.ImageInfo.FromStream(new MemoryStream(bytes)).Value.Width);
    }

    [Fact]
    public void LeavingReturnsToTheRebuiltPicker()
    {
        Game.Start();
        Game.OpenPainting();
        Host.Click("Leave");
        Host.Wait(3);
        Assert.Null(GameObject.Find("OldPainting"));
        Assert.NotNull(GameObject.Find("Content"));
        // appUnityInitAfter is sent once at start and again when the picker is rebuilt.
        Assert.Equal(2, AndroidJavaObject.calls.Count(c => c.data == "appUnityInitAfter"));
        Host.Click("HDDog");
        Host.Wait(0.5f);
        // Picking HDDog enlarges its category button Type_3 to 1.5, so the rebuilt picker still
        // responds.
        Assert.Equal(1.5f, GameObject.Find("Type_3").transform.localScale.x, 2);
    }

    [Fact]
    public void TheGuideHandFollowsItsPathsAndDrawsThem()
    {
        Game.Start();
        Host.Click("HDMouse");
        Host.Wait(0.1f);
        var hand = GameObject.Find("PointPath").transform;
        var start = Vector3.zero;
        Host.Wait(2.5f);
        // Assert.Equal on vectors uses the stub's Equals, which accepts a difference shorter than
        // 1e-5.
        Assert.Equal(new Vector3(-3, -2, 0), GameObject.Find("Path_0").transform.position);
        Assert.NotEqual(start, hand.position);
        // The hand's world position, projected to the screen, must lie within 20 pixels of the
        // Shouzhi object's position.
        Assert.True(Vector2.Distance(Camera.main.WorldToScreenPoint(hand.position), GameObject.Find("Shouzhi").transform.position) < 20);
        Host.Wait(6);
        // When the paths end the hand is back at the origin, and the mask holds non-transparent
        // drawn pixels.
        Assert.Equal(start, hand.position);
        var mask = (Texture2D)Game.Find<RawImage>("DrawMask").texture;
        Assert.Contains(mask.GetPixels(), c => c.a > 0);
        Host.Click("Leave");
        Host.Wait(3);
        Host.Click("HDMouse");
        // Reopening the character gives a fully transparent mask.
        Host.Wait(0.05f);
        mask = (Texture2D)Game.Find<RawImage>("DrawMask").texture;
        Assert.DoesNotContain(mask.GetPixels(), c => c.a > 0);
    }

    [Fact]
    public void MusicRestartsAndSoundsFollowTheSteps()
    {
        Game.Start();
        // Stopped music is playing again within 0.1 s.
        MusicMgr.instance.bgmAudioSource.Stop();
        Host.Wait(0.1f);
        Assert.True(MusicMgr.instance.bgmAudioSource.isPlaying);
        Host.Click("OpenSetting");
        // Each action sets its own effect clip (touchButton, chooseModel, chooseColor, painting),
        // and opening painting plays the part-0 voice HDMouse_0.
        Assert.Equal("touchButton", MusicMgr.instance.effectAudioSource.clip.name);
        Host.Click("HDMouse");
        Assert.Equal("chooseModel", MusicMgr.instance.effectAudioSource.clip.name);
        Host.Wait(3);
        Host.Click("Painting");
        Host.Wait(5);
        Assert.Equal("HDMouse_0", MusicMgr.instance.peopleAudioSource.clip.name);
        Host.Wait(1);
        Host.Click("Color_Green");
        Assert.Equal("chooseColor", MusicMgr.instance.effectAudioSource.clip.name);
        Host.Wait(1);
        Host.Drag(new Vector2(100, 700), new Vector2(300, 700), 4);
        Assert.Equal("painting", MusicMgr.instance.effectAudioSource.clip.name);
    }
}

/*
 * Exercises the painting game's rules with xUnit against Unity types: the edge-cell coverage grid,
 * rect scaling to the screen, the canvas texture manager, the on-disk save naming and history,
 * category buttons, and unlock messages. Each test first resets shared state through NewPlayer or
 * Game.Start, because the code under test reads static fields. Coroutines are drained
 * synchronously through Run, and Filled builds solid-colour fixture textures.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RulesTests
{
    /// <summary>
    /// Calls MoveNext until the coroutine ends and ignores what it yields, so any wait inside it
    /// passes at once; a coroutine that never finishes would hang the test.
    /// </summary>
    static void Run(IEnumerator routine)
    {
        while (routine.MoveNext()) { }
    }

    /// <summary>
    /// Every pixel gets the same colour; the optional name lets a test hand LoadRes a texture that
    /// carries a saved file's name.
    /// </summary>
    static Texture2D Filled(int width, int height, Color color, string name = "")
    {
        var t = new Texture2D(width, height) { name = name };
        t.SetPixels(Enumerable.Repeat(color, width * height).ToArray());
        return t;
    }

    /// <summary>
    /// A new GUID-based folder name under the temp path is used on each call, so files left by one
    /// test do not appear in another; width and height set the screen size.
    /// </summary>
    static void NewPlayer(int width = 1920, int height = 1080)
    {
        Engine.printLog = false;
        Engine.Reset(Path.Combine(Path.GetTempPath(), "game-rules-" + System.Guid.NewGuid().ToString("N")), width, height);
        Engine.resourcesPath = Host.Resources();
    }

    [Fact]
    public void CoverageGridTracksEdgeCellsPaintAndEraser()
    {
        NewPlayer();
        var texture = Filled(40, 40, Color.white);
        // A new Color array holds only transparent black, so the bottom-left 10 by 10 block is
        // blank; the 4 by 4 grid has 16 cells of 10 pixels, 12 of them on the border.
        texture.SetPixels(0, 0, 10, 10, new Color[100]);
        var touch = new TouchPosAnalyze(new Rect(0, 0, 40, 40), 4, 4, 0.5f);
        touch.IniteTexturePos(texture);
        Assert.Equal(0f, touch.ChickComplete());
        // The blank cell, an inner cell and a point on the left boundary x = 0 all leave the score
        // at zero.
        touch.ChickPosRect(new Vector2(5, 5));
        touch.ChickPosRect(new Vector2(25, 15));
        touch.ChickPosRect(new Vector2(0, 25));
        Assert.Equal(0f, touch.ChickComplete());
        touch.ChickPosRect(new Vector2(15, 15));
        Assert.Equal(0f, touch.ChickComplete());
        // Eleven edge cells are tracked, the right column among them; the four inner ones are not.
        touch.ChickPosRect(new Vector2(15, 5));
        touch.ChickPosRect(new Vector2(35, 25));
        // Bottom-edge cell (1,0) and right-column cell (3,2) count, giving 2 / 11 ≈ 0.1818,
        // compared to four decimals.
        Assert.Equal(2f / 11, touch.ChickComplete(), 4);
        touch.RemovePosRect(new Vector2(15, 5));
        Assert.Equal(1f / 11, touch.ChickComplete(), 4);
        // Reset gives 0, while InitComplete gives -1, a separate value the test tells apart.
        touch.ResetComplete();
        Assert.Equal(0f, touch.ChickComplete());
        touch.InitComplete();
        Assert.Equal(-1f, touch.ChickComplete());

        // A grid four cells wide and two high: the blank top-right cell is not tracked.
        var wide = Filled(40, 20, Color.white);
        wide.SetPixels(30, 10, 10, 10, new Color[100]);
        touch = new TouchPosAnalyze(new Rect(0, 0, 40, 20), 4, 2, 0.5f);
        touch.IniteTexturePos(wide);
        touch.ChickPosRect(new Vector2(5, 5));
        touch.ChickPosRect(new Vector2(35, 15));
        // In a 4 by 2 grid all 8 cells lie on the border; without the blank one, 7 remain, and
        // only (5,5) counts, since (35,15) lands on the blank cell.
        Assert.Equal(1f / 7, touch.ChickComplete(), 4);
    }

    [Fact]
    public void PackedRectsAreScaledByHeightAndKeepTheirCentre()
    {
        NewPlayer(1280, 720);
        var rect = TouchInfo.ChangeForSceen(new Rect(800, 400, 600, 200));
        // The precision argument 1 compares to one decimal place; the 600 by 200 input is expected
        // to come back square.
        Assert.Equal(266.67f, rect.x, 1);
        Assert.Equal(133.33f, rect.y, 1);
        Assert.Equal(266.67f, rect.width, 1);
        Assert.Equal(266.67f, rect.height, 1);
    }

    [Fact]
    public void TheCanvasCopiesZPartsStoresPaintedPartsAndDeletesThem()
    {
        Game.Start(0);
        // As SpriteMake.Awake sets them on the 1920x1080 screen.
        SpriteMake.displaySize = new Vector2(1920, 1080);
        SpriteMake.SetSize = new Vector2(2, 2);
        var raw = new GameObject("raw").AddComponent<RawImage>();
        var res = new TextureResMgr(raw, "HDMouse");
        res.AddListSprite("HDMouse");
        // With SetSize at 2 by 2, the test expects four sprites.
        Assert.Equal(4, res.spriteCount);
        // At (100,100) the canvas matches the main texture, while (100,700) stays transparent
        // until something is painted there.
        Assert.Equal(res.mainTexture.GetPixels(100, 100, 1, 1)[0], res.CurPng.GetPixels(100, 100, 1, 1)[0]);
        Assert.Equal(0f, res.CurPng.GetPixels(100, 700, 1, 1)[0].a);
        // Same checks reference identity: the RawImage shows the canvas texture itself.
        Assert.Same(res.CurPng, raw.texture);

        var rect = new Rect(120, 607, 720, 404);
        res.SetCurSprite(1, rect, Filled(960, 540, Color.blue), Filled(1920, 1080, Color.white));
        // Slot 1 paints blue at (100,700), yet (700,700) stays transparent, so only part of the
        // rect is filled.
        Assert.Equal(Color.blue, res.CurPng.GetPixels(100, 700, 1, 1)[0]);
        Assert.Equal(0f, res.CurPng.GetPixels(700, 700, 1, 1)[0].a);
        res.DeleteTextureInPng(0);
        Assert.Equal(0f, res.CurPng.GetPixels(100, 700, 1, 1)[0].a);

        // Delete (-1) and reset (0) take no images; delete clears the last stored slot only.
        res.SetCurSprite(1, rect, Filled(960, 540, Color.blue), Filled(1920, 1080, Color.white));
        res.SetCurSprite(-1, rect);
        Assert.Equal(0f, res.CurPng.GetPixels(100, 700, 1, 1)[0].a);
        res.SetCurSprite(1, rect, Filled(960, 540, Color.green), Filled(1920, 1080, Color.white));
        Assert.Equal(Color.green, res.CurPng.GetPixels(100, 700, 1, 1)[0]);
        // Reset also clears the part copied from the main texture at (100,100).
        res.SetCurSprite(0, rect);
        Assert.Equal(0f, res.CurPng.GetPixels(100, 100, 1, 1)[0].a);
        Assert.Equal(0f, res.CurPng.GetPixels(100, 700, 1, 1)[0].a);
    }

    [Fact]
    public void SavesRenameTheNewestWithTheCounterAndFavouritesKeepTheirMark()
    {
        NewPlayer();
        var res = new LoadRes();
        string folder = Path.Combine(Application.persistentDataPath, "PaintTexture", "HDCat");
        res.SavePngInLocal("HDCat", Filled(4, 4, Color.red));
        Assert.Equal(new[] { "0new_HDCat.png" }, Directory.GetFiles(folder).Select(Path.GetFileName));
        // The counter under the picture's name reads 1 after the first save.
        Assert.Equal(1, PlayerPrefs.GetInt("HDCat"));
        res.SavePngInLocal("HDCat", Filled(4, 4, Color.red));
        // The second save turns the previous newest into HDCat_2.png and writes a fresh
        // 0new_HDCat.png.
        Assert.True(File.Exists(Path.Combine(folder, "HDCat_2.png")));
        var newest = Filled(1, 1, Color.red, "0new_HDCat.png");
        res.SetFavorite("HDCat", newest);
        Assert.Equal("0new_HDCat_favorite.png", newest.name);
        res.SavePngInLocal("HDCat", Filled(4, 4, Color.red));
        // The third save renamed the favourite newest to HDCat_3_favorite.png, so the mark moves
        // with the file.
        Assert.Equal(new[] { "0new_HDCat.png", "HDCat_2.png", "HDCat_3_favorite.png" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
        var third = Filled(1, 1, Color.red, "HDCat_3_favorite.png");
        // Removing the mark strips the _favorite suffix from the file name.
        res.ChanelFavorite("HDCat", third);
        Assert.True(File.Exists(Path.Combine(folder, "HDCat_3.png")));

        Run(res.GetHistoryList("HDCat"));
        Assert.Equal(3, res.HistoryList.Count);
        bool? last = null;
        foreach (var tex in res.HistoryList.ToArray())
        {
            Run(res.ClearPng("HDCat", tex, all => last = all));
            // The callback reports true only for the deletion that empties the history list.
            Assert.Equal(res.HistoryList.Count == 0, last);
        }
        Assert.False(Directory.Exists(folder));
        // Once the folder is gone, the counter reads 1.
        Assert.Equal(1, PlayerPrefs.GetInt("HDCat"));

        // A number already taken is passed over, so the previous newest is kept.
        res.SavePngInLocal("HDCat", Filled(4, 4, Color.red));
        File.Copy(Path.Combine(folder, "0new_HDCat.png"), Path.Combine(folder, "HDCat_2.png"));
        res.SavePngInLocal("HDCat", Filled(4, 4, Color.blue));
        // Number 2 is already a file, so the previous newest becomes HDCat_3.png instead.
        Assert.Equal(new[] { "0new_HDCat.png", "HDCat_2.png", "HDCat_3.png" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
    }

    [Fact]
    public void TheNewestSaveLeadsWhateverTheFileOrderAndDeletingKeepsOtherPreviews()
    {
        NewPlayer();
        var res = new LoadRes();
        string root = Path.Combine(Application.persistentDataPath, "PaintTexture");
        Directory.CreateDirectory(Path.Combine(root, "HDMouse"));
        Directory.CreateDirectory(Path.Combine(root, "HDLong"));
        // The files are written out of order, so the checks cannot depend on the order they were
        // created in.
        foreach (var name in new[] { "HDMouse_4.png", "0new_HDMouse.png", "HDMouse_2.png", "HDMouse_3_favorite.png" })
            File.WriteAllBytes(Path.Combine(root, "HDMouse", name), Filled(2, 2, Color.red).EncodeToPNG());
        File.WriteAllBytes(Path.Combine(root, "HDLong", "0new_HDLong.png"), Filled(2, 2, Color.red).EncodeToPNG());
        Run(res.LocalPng(new List<string> { "HDMouse", "HDLong" }));
        Assert.Equal("0new_HDMouse.png", res.textureDir["HDMouse"].name);
        Run(res.GetHistoryList("HDMouse"));
        // The expected list puts the newest first, then the numbered saves.
        Assert.Equal(new[] { "0new_HDMouse.png", "HDMouse_2.png", "HDMouse_3_favorite.png", "HDMouse_4.png" }, res.HistoryList.Select(t => t.name));
        foreach (var tex in res.HistoryList.ToArray())
            Run(res.ClearPng("HDMouse", tex, all => { }));
        // Deleting every HDMouse save drops its preview key, while HDLong's entry stays.
        Assert.DoesNotContain("HDMouse", res.textureDir.Keys);
        Assert.Equal("0new_HDLong.png", res.textureDir["HDLong"].name);
        // Without names, each folder's newest save is read.
        Run(res.LocalPng());
        // Here the key is the file name without its extension.
        Assert.Equal("0new_HDLong.png", res.textureDir["0new_HDLong"].name);
    }

    [Fact]
    public void PanelsMapToCategoryButtonsAndWrapPastTheLast()
    {
        Game.Start();
        var chooseType = ChooseType.instances[0];
        for (int panel = 0; panel < 5; panel++)
        {
            chooseType.SetBotton(panel);
            // Time is allowed to pass before the button scales are read.
            Host.Wait(0.4f);
            Assert.Equal(panel, PlayerPrefs.GetInt("NowPlan_0"));
            for (int button = 0; button < 4; button++)
                Assert.Equal(button == panel % 4 ? 1.5f : 1f, chooseType.chooseTypeButtons[button].localScale.x, 2);
        }
        for (int type = 0; type < 4; type++)
        {
            chooseType.SetType(type);
            Assert.True(Game.Find<Toggle>(Scene.lists[0][type]).isOn);
        }
    }

    [Fact]
    public void UnlockNamesAreSplitOnCommasWithoutTrimming()
    {
        Game.Start();
        // Splitting on the comma leaves " HDDog" with a leading space, which matches no cell, so
        // only HDCat loses its lock; the unknown message is sent as well, and the checks below
        // must still hold.
        Unity_Player.instance.PlayerToUnity("{\"numStr\":\"appUnlockTemplate\",\"templateID\":\"HDCat, HDDog\"}");
        Unity_Player.instance.PlayerToUnity("{\"numStr\":\"appUnknown\",\"state\":2}");
        Assert.False(FileSelected.cells["HDCat"].GetComponentsInChildren<Image>().Any(i => i.name == "lockUI(Clone)"));
        Assert.Contains(FileSelected.cells["HDDog"].GetComponentsInChildren<Image>(), i => i.name == "lockUI(Clone)");
    }
}

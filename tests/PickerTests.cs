/*
 * Checks the character picker: startup loading, selection, categories, locks, host messages, list
 * switching, settings, clearing artworks and the parent gate. Each test starts a fresh player with
 * Game.Start and acts through clicks, slider moves and direct PlayerToUnity calls carrying the
 * host's JSON messages. Messages the game sends out are read back with Game.Sent, which returns
 * the JSON of the last AndroidJavaObject call with a given name. Lock overlays are found by
 * searching a cell for its lockUI(Clone) child.
 */
using System.IO;
using System.Linq;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PickerTests
{
    /// <summary>
    /// Depth-first, pre-order: each child is tested and then searched before its next sibling;
    /// returns null when nothing matches.
    /// </summary>
    static GameObject Child(Transform t, string name)
    {
        foreach (Transform c in t)
        {
            if (c.name == name) return c.gameObject;
            var found = Child(c, name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// A cell with no lock overlay gives null, as HDMouse does.
    /// </summary>
    static GameObject Lock(string cell) => Child(GameObject.Find(cell).transform, "lockUI(Clone)");

    [Fact]
    public void StartUpLoadsPreviewsBuildsPickersAndTellsTheHost()
    {
        // Start(0) lets the test write an HDLong artwork before the game loads, so it must appear
        // in textureDir after the wait.
        Game.Start(0);
        Directory.CreateDirectory(Game.Folder("HDLong"));
        File.WriteAllBytes(Path.Combine(Game.Folder("HDLong"), "0new_HDLong.png"), new Texture2D(8, 8).EncodeToPNG());
        Host.Wait(3);
        Assert.True(LoadRes.instance.textureDir.ContainsKey("HDLong"));
        // HDMouse has no lock, HDCat's lock is shown, and FileSelected.cells holds exactly HDCat
        // and HDDog.
        Assert.Equal(new[] { "HDMouse", "HDLong", "HDCat", "HDDog" }, GameObject.Find("Content").transform.Cast<Transform>().Select(t => t.name));
        Assert.Null(Lock("HDMouse"));
        Assert.True(Lock("HDCat").activeSelf);
        Assert.Equal(new[] { "HDCat", "HDDog" }, FileSelected.cells.Keys.OrderBy(k => k));
        Assert.True(MusicMgr.instance.bgmAudioSource.isPlaying);
        Assert.Equal("bgm", MusicMgr.instance.bgmAudioSource.clip.name);
        // Exactly one appUnityInitAfter call, and no logged exception.
        Assert.Single(AndroidJavaObject.calls, c => c.data == "appUnityInitAfter");
        Assert.DoesNotContain(Engine.log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void PickingACellSelectsItPlaysItsVoiceAndKeepsThePanel()
    {
        Game.Start();
        Host.Click("HDLong");
        Host.Wait(1);
        Assert.True(Game.Find<Toggle>("HDLong").isOn);
        Assert.False(Game.Find<Toggle>("HDMouse").isOn);
        Assert.True(GameObject.Find("HDLong").GetComponentInChildren<UnityArmatureComponent>().animation.isPlaying);
        Assert.Equal("HDLong_UI", MusicMgr.instance.peopleAudioSource.clip.name);
        // HDLong's category button Type_1 grows to 1.5, and the choice is stored as NowPlan_0 = 1.
        Assert.Equal(1.5f, GameObject.Find("Type_1").transform.localScale.x, 2);
        Assert.Equal(1, PlayerPrefs.GetInt("NowPlan_0"));

        Host.Click("Type_3");
        // Restarting with the same data folder shows that the selection made by Type_3, HDDog,
        // survives.
        Game.Start(3, Game.Data);
        Assert.True(Game.Find<Toggle>("HDDog").isOn);
    }

    [Fact]
    public void ACategoryButtonMovesThePickerToItsFirstPanel()
    {
        Game.Start();
        Host.Click("Type_2");
        Host.Wait(0.5f);
        Assert.True(Game.Find<Toggle>("HDCat").isOn);
        // Type_2 selects HDCat and grows to 1.5, while Type_0 returns to 1.
        Assert.Equal(1.5f, GameObject.Find("Type_2").transform.localScale.x, 2);
        Assert.Equal(1f, GameObject.Find("Type_0").transform.localScale.x, 2);
        Assert.Equal("scroll", MusicMgr.instance.effectAudioSource.clip.name);
    }

    [Fact]
    public void OpeningALockedCharacterWobblesItsLockAndAFreeOneOpensPainting()
    {
        Game.Start();
        Host.Click("HDCat");
        // Two clicks on a cell open it; a locked one sends appClickTemplate with lockState 1 and
        // wobbles its lock instead of opening painting.
        Host.Click("HDCat");
        Assert.Equal("{\"type\":0,\"verification\":0,\"image\":\"\",\"templateID\":\"HDCat\",\"lockState\":1}", Game.Sent("appClickTemplate"));
        Host.Wait(0.3f);
        Assert.NotEqual(Vector3.one, Lock("HDCat").transform.localScale);
        Host.Wait(2);
        Assert.Null(GameObject.Find("OldPainting"));

        Host.Click("HDMouse");
        Host.Click("HDMouse");
        // A free one sends lockState 0 and replaces the picker (Content) with the painting screen.
        Assert.Contains("\"templateID\":\"HDMouse\",\"lockState\":0", Game.Sent("appClickTemplate"));
        Host.Wait(3);
        Assert.NotNull(GameObject.Find("Painting"));
        Assert.NotNull(GameObject.Find("playHistory"));
        Assert.NotNull(GameObject.Find("HDMouse(Clone)"));
        Assert.Null(GameObject.Find("Content"));
    }

    [Fact]
    public void HostMessagesLockUnlockChangeLanguageAndAskTheGate()
    {
        Game.Start();
        var player = Unity_Player.instance;
        // Subscription state 2 hides HDCat's lock and state 1 shows it again; appUnlockTemplate
        // takes a comma-separated list and unlocks each ID.
        player.PlayerToUnity("{\"numStr\":\"appSubscribeState\",\"state\":2}");
        Assert.False(Lock("HDCat").activeSelf);
        player.PlayerToUnity("{\"numStr\":\"appSubscribeState\",\"state\":1}");
        Assert.True(Lock("HDCat").activeSelf);
        player.PlayerToUnity("{\"numStr\":\"appUnlockTemplate\",\"templateID\":\"HDCat,HDDog\"}");
        Assert.False(Lock("HDCat").activeSelf);
        Assert.False(Lock("HDDog").activeSelf);

        player.PlayerToUnity("{\"numStr\":\"appLanguage\",\"type\":2}");
        Host.Wait(0.2f);
        Assert.Equal("Coloriage", Game.Find<Text>("Title").text);

        // Bad JSON is logged as an error rather than thrown out of PlayerToUnity.
        player.PlayerToUnity("not json");
        Assert.Contains(Engine.log, l => l.StartsWith("Error: Exception: System.ArgumentException"));

        player.PlayerToUnity("{\"numStr\":\"appVerification\",\"actionName\":\"appParent\"}");
        Host.Wait(0.1f);
        var gate = Game.Find<Verification>("VerPlayer");
        // The right answer is the product of the two shown factors; the test clicks whichever
        // button shows it, and the gate replies with type 1, verification 1 under the requested
        // actionName.
        var right = (int.Parse(gate.q_1.text) * int.Parse(gate.q_2.text)).ToString();
        var answer = new[] { "Answer_1", "Answer_2", "Answer_3" }.First(a => Game.Find<Button>(a).GetComponentInChildren<Text>().text == right);
        Host.Click(answer);
        Assert.Equal("{\"type\":1,\"verification\":1,\"image\":\"\",\"templateID\":\"\",\"lockState\":0}", Game.Sent("appParent"));
        Assert.False(gate.gameObject.activeSelf);
    }

    [Fact]
    public void SwitchingListsSlidesThePanelsAndShowsTheOtherPicker()
    {
        Game.Start();
        var changeScene = ChangeScene.instance;
        Host.Click("List1");
        Host.Wait(0.5f);
        // Half a second in, ImageLeft has moved right of -1440 and list 0 still shows; by 1.1 s
        // the background is bg_1 and list 1 has replaced list 0.
        Assert.True(GameObject.Find("ImageLeft").transform.localPosition.x > -1440);
        Assert.True(changeScene.uis[0].activeSelf);
        Host.Wait(0.6f);
        Assert.Equal("bg_1", changeScene.bg.sprite.name);
        Assert.False(changeScene.uis[0].activeSelf);
        Assert.True(changeScene.uis[1].activeSelf);
        Host.Click("List0");
        Host.Wait(1.2f);
        // One List0 click after the switch leaves list 1 shown; the second brings list 0 back and
        // NowIns to 0.
        Assert.True(changeScene.uis[1].activeSelf);
        Host.Click("List0");
        Host.Wait(1.2f);
        Assert.True(changeScene.uis[0].activeSelf);
        Assert.Equal(0, ModleMaker.NowIns);
    }

    [Fact]
    public void SettingsOpenCloseVolumesAndLanguage()
    {
        Game.Start();
        Host.Click("OpenSetting");
        Host.Wait(0.6f);
        // The panel sits at y 0 when open and at -1040 when closed, with the SettingMark overlay
        // present only while open.
        Assert.Equal(0f, GameObject.Find("SettingPlan").transform.localPosition.y, 1);
        Assert.NotNull(GameObject.Find("SettingMark"));
        Host.Slide("MusicVolume", 0.25f);
        Host.Slide("EffectVolume", 0.5f);
        // MusicVolume sets the music source, and EffectVolume the voice source, peopleAudioSource.
        Assert.Equal(0.25f, MusicMgr.instance.bgmAudioSource.volume);
        Assert.Equal(0.5f, MusicMgr.instance.peopleAudioSource.volume);
        Host.Click("Languages");
        Host.Wait(0.3f);
        Assert.Equal(1f, GameObject.Find("LanguageList").transform.localScale.x, 2);
        Host.Click("Language_1");
        Host.Wait(0.5f);
        // Language 1 retitles the panel and is stored as the "language" PlayerPrefs key.
        Assert.Equal("设置", Game.Find<Text>("SettingTitle").text);
        Assert.Equal(1, PlayerPrefs.GetInt("language"));
        Assert.True(Game.Find<Toggle>("Language_1").isOn);
        Host.Click("Subscribe");
        // Subscribe sends appSubscribeState with an empty payload.
        Assert.Equal("", Game.Sent("appSubscribeState"));
        Host.Click("CloseSetting");
        Host.Wait(0.6f);
        Assert.Equal(-1040f, GameObject.Find("SettingPlan").transform.localPosition.y, 1);
        Assert.Null(GameObject.Find("SettingMark"));
    }

    [Fact]
    public void ClearingAllArtworksNeedsTheGateAndKeepsFavourites()
    {
        Game.Start(0);
        Directory.CreateDirectory(Game.Folder("HDMouse"));
        var png = new Texture2D(8, 8).EncodeToPNG();
        File.WriteAllBytes(Path.Combine(Game.Folder("HDMouse"), "0new_HDMouse.png"), png);
        File.WriteAllBytes(Path.Combine(Game.Folder("HDMouse"), "HDMouse_2_favorite.png"), png);
        // Clearing resets this stored HDMouse value from 4 to 1.
        PlayerPrefs.SetInt("HDMouse", 4);
        Host.Wait(3);
        var scroll = GameObject.Find("Content");
        // The first round, answered with Answer_1, ends at CloseGate with both files kept; the
        // second, answered with Answer_2, deletes all but the favourite.
        Host.Click("ClearAll");
        Host.Click("Answer_1");
        Host.Click("ClearAll");
        Host.Click("CloseGate");
        Host.Wait(1);
        Assert.Equal(2, Directory.GetFiles(Game.Folder("HDMouse")).Length);
        Host.Click("ClearAll");
        Host.Click("ClearAll");
        Host.Click("Answer_2");
        Host.Wait(1);
        Assert.True(new[] { "HDMouse_2_favorite.png" }.SequenceEqual(Directory.GetFiles(Game.Folder("HDMouse")).Select(Path.GetFileName)), string.Join("\n", Engine.log));
        Assert.Equal(1, PlayerPrefs.GetInt("HDMouse"));
        // The == operator, not a reference check, shows the old Content is gone; a new Content and
        // a second appUnityInitAfter show the picker was rebuilt.
        Assert.True(scroll == null);
        Assert.NotNull(GameObject.Find("Content"));
        Assert.Equal(2, AndroidJavaObject.calls.Count(c => c.data == "appUnityInitAfter"));
    }

    [Fact]
    public void TheGateAsksAProductOfTwoFactorsWithThreeOrderedAnswers()
    {
        Game.Start();
        // Thirty rounds, so the range and ordering checks see many questions.
        for (int i = 0; i < 30; i++)
        {
            Unity_Player.instance.PlayerToUnity("{\"numStr\":\"appVerification\",\"actionName\":\"appAsk\"}");
            var v = Game.Find<Verification>("VerPlayer");
            int q1 = int.Parse(v.q_1.text), q2 = int.Parse(v.q_2.text);
            Assert.InRange(q1, 2, 9);
            Assert.InRange(q2, 2, 9);
            int[] answers = { int.Parse(v.a_1.text), int.Parse(v.a_2.text), int.Parse(v.a_3.text) };
            Assert.True(answers[0] < answers[1] && answers[1] < answers[2]);
            Assert.Contains(q1 * q2, answers);
            // A wrong answer is passed straight to PlayerAuswer on a throwaway Text; the gate must
            // report verification 0 under appAsk and close.
            var wrong = answers.First(a => a != q1 * q2);
            var text = new GameObject("a").AddComponent<Text>();
            text.text = wrong.ToString();
            v.PlayerAuswer(text);
            Assert.Contains("\"verification\":0", Game.Sent("appAsk"));
            Assert.False(v.gameObject.activeSelf);
        }
    }
}

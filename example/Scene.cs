// The host's part of loading the game: builds the main scene and the prefabs with the game's own
// classes and every inspector field that the code reads, as the Unity editor's scene would hold.
using System.Collections.Generic;
using DG.Tweening;
using DragonBones;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the scene in code: each asset is handed to Engine.Register under a key such as
/// "HDMouse/ArmatureUI" or "Painting", and the main scene's root objects go to Engine.LoadScene at
/// the end.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Each inner array is one picker list. List i becomes the itemName of ModleMaker_i, and every
    /// name in it gets its prefabs, material and clips from Character. Host.Resources looks for a
    /// folder named after the first entry.
    /// </summary>
    public static readonly string[][] lists =
    {
        new[] { "HDMouse", "HDLong", "HDCat", "HDDog" },
        new[] { "HDLion", "HDTiger", "HDBear", "HDFox" },
    };

    /// <summary>
    /// These two arrays are parallel: animationLengths[i] is the length in seconds of
    /// animations[i], so am_03 lasts 0.67. Both must keep the same count and order.
    /// </summary>
    static readonly string[] animations = { "am_UI", "am_over", "am_0", "am_1", "am_01", "am_02", "am_03" };
    static readonly float[] animationLengths = { 1f, 1.5f, 1f, 1f, 1f, 1f, 0.67f };

    /// <summary>
    /// The parent is set with worldPositionStays false, so x and y are offsets from the parent, not
    /// world coordinates.
    /// </summary>
    static GameObject Node(string name, GameObject parent, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// Makes a child object with the given name that carries one new component of type T.
    /// </summary>
    static T Add<T>(GameObject parent, string name) where T : Component => Node(name, parent).AddComponent<T>();

    static Text Label(GameObject parent, string name, string text)
    {
        var t = Add<Text>(parent, name);
        t.text = text;
        return t;
    }

    /// <summary>
    /// An Image is added as the target graphic, so button.image is not null; the colour chips in
    /// Painting set their colour through it.
    /// </summary>
    static Button Button(GameObject parent, string name)
    {
        var b = Add<Button>(parent, name);
        b.targetGraphic = b.gameObject.AddComponent<Image>();
        return b;
    }

    /// <summary>
    /// The listener is stored as a persistent call, as an OnClick entry wired in the inspector
    /// would be. The overloads below fix an int or bool argument at build time.
    /// </summary>
    static Button Button(GameObject parent, string name, UnityAction call)
    {
        var b = Button(parent, name);
        UnityEventTools.AddPersistentListener(b.onClick, call);
        return b;
    }

    static Button Button(GameObject parent, string name, UnityAction<int> call, int argument)
    {
        var b = Button(parent, name);
        UnityEventTools.AddIntPersistentListener(b.onClick, call, argument);
        return b;
    }

    static Button Button(GameObject parent, string name, UnityAction<bool> call, bool argument)
    {
        var b = Button(parent, name);
        UnityEventTools.AddBoolPersistentListener(b.onClick, call, argument);
        return b;
    }

    /// <summary>
    /// A square sprite of size by size pixels with its pivot at the centre.
    /// </summary>
    static Sprite Blank(string name, int size = 4)
    {
        var t = new Texture2D(size, size) { name = name };
        return Sprite.Create(t, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// A mono clip at 44100 Hz whose sample count is seconds times the rate; 1.2 seconds gives
    /// 52920 samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>
    /// Names and lengths are appended together, so the component's two lists stay index-aligned.
    /// </summary>
    static UnityArmatureComponent Armature(GameObject go)
    {
        var a = go.AddComponent<UnityArmatureComponent>();
        a.animationNames.AddRange(animations);
        a.animationLengths.AddRange(animationLengths);
        return a;
    }

    /// <summary>Starts the player: data folder, screen, assets, then the main scene.</summary>
    public static void Build(string dataFolder, string resources)
    {
        // The 1920 by 1080 screen matches the reference resolution of both canvas scalers. With
        // it, DrawMask's 480 by 270 texture scales screen points by 0.25.
        Engine.Reset(dataFolder, 1920, 1080);
        Engine.resourcesPath = resources;
        // One shader is shared by every character material.
        var shader = new Shader { name = "Unlit/Transparent" };
        foreach (var list in lists)
            foreach (var name in list) Character(name, shader);
        var lockUI = Engine.Prefab("lockUI");
        lockUI.AddComponent<Image>();
        Engine.Register("lockUI", lockUI);
        Engine.Register("Painting", Painting(shader));
        // The main scene is loaded only after every prefab, material and clip has been registered.
        MainScene();
    }

    static void Character(string name, Shader shader)
    {
        // The UI armature prefab: an armature with a bg image and two UGUI display children, body
        // and head.
        var ui = Engine.Prefab("ArmatureUI");
        Armature(ui);
        Add<Image>(ui, "bg");
        Add<UnityUGUIDisplay>(ui, "body");
        Add<UnityUGUIDisplay>(ui, "head");
        Engine.Register(name + "/ArmatureUI", ui);

        // The world armature prefab, whose Mesh child renders with a material named after the
        // character, such as HDMouse_Mat.
        var obj = Engine.Prefab("ArmatureObj");
        Armature(obj);
        var material = new Material(shader) { name = name + "_Mat" };
        Add<MeshRenderer>(obj, "Mesh").sharedMaterial = material;
        Engine.Register(name + "/ArmatureObj", obj);

        // A separate material for the UI version, registered by itself under a key such as
        // "HDMouse/HDMouse_tex_UI_Mat".
        Engine.Register(name + "/" + name + "_tex_UI_Mat", new Material(shader) { name = name + "_tex_UI_Mat" });

        // The background of list 0 with the guide hand's path.
        var bg = Engine.Prefab(name);
        // DrawMask copies this 480 by 270 texture in Awake and scales screen points onto it.
        // Screen point (960, 540) becomes pixel (240, 135).
        var drawMask = Add<DrawMask>(bg, "DrawMask");
        drawMask.gameObject.AddComponent<RawImage>().texture = new Texture2D(480, 270) { name = "Mask" };
        var hand = Node("PointPath", bg);
        // PointPath gets the DrawMask it feeds with the guide hand's point.
        var pointPath = hand.AddComponent<PointPath>();
        pointPath.drawMask = drawMask;
        // Path_0 sits at local (-3, -2) with two waypoints and a 2-second duration; Path_1 sits at
        // (2, -2) with one waypoint and a 1.5-second duration.
        var path0 = Add<DOTweenPath>(bg, "Path_0");
        path0.transform.localPosition = new Vector3(-3, -2, 0);
        path0.wps.AddRange(new[] { new Vector3(-1, 2, 0), new Vector3(1, -2, 0) });
        path0.duration = 2;
        var path1 = Add<DOTweenPath>(bg, "Path_1");
        path1.transform.localPosition = new Vector3(2, -2, 0);
        path1.wps.Add(new Vector3(4, 2, 0));
        path1.duration = 1.5f;
        // The two paths reach PointPath in this order: Path_0 at index 0 and Path_1 at index 1.
        pointPath.tween = new[] { path0, path1 };
        Engine.Register(name + "/" + name, bg);

        // Each character has an intro clip of 1.2 seconds, an ending clip of 1.5 seconds, and two
        // 1-second clips numbered 0 and 1, keyed like "HDMouse/HDMouse_0".
        Engine.Register(name + "/" + name + "_UI", Clip(name + "_UI", 1.2f));
        Engine.Register(name + "/" + name + "_over", Clip(name + "_over", 1.5f));
        for (int i = 0; i < 2; i++) Engine.Register(name + "/" + name + "_" + i, Clip(name + "_" + i, 1f));
    }

    static GameObject Painting(Shader shader)
    {
        var painting = Engine.Prefab("Painting");
        // OldPainting carries the canvas, UiMgr, SpriteMake and TextureView together. Host.Drag
        // finds it by this name to call TextureView's drag handlers.
        var old = Node("OldPainting", painting);
        old.AddComponent<Canvas>();
        var scaler = old.AddComponent<CanvasScaler>();
        scaler.referenceResolution = new Vector2(1920, 1080);
        var uiMgr = old.AddComponent<UiMgr>();
        var spriteMake = old.AddComponent<SpriteMake>();
        var textureView = old.AddComponent<TextureView>();
        // UiMgr's canvas field holds the CanvasScaler, not the Canvas.
        uiMgr.canvas = scaler;

        spriteMake.meshParent = Node("MeshParent", old).transform;
        spriteMake.textureView = textureView;
        spriteMake.bg = Add<Image>(old, "Bg");
        spriteMake.rawImage = Add<RawImage>(old, "PaintRaw");

        // The paint render target is half the reference resolution in each direction.
        var renderTex = new RenderTexture(960, 540, 0) { name = "PaintRender" };
        var brush = Add<RawImage>(old, "BrushImage");
        brush.texture = new Texture2D(64, 64) { name = "Brush" };
        // The render camera draws into the render texture. It has culling mask 0, so no layer is
        // drawn, and a clear background. It starts inactive.
        var renderCamera = Add<Camera>(old, "RenderCamera");
        renderCamera.targetTexture = renderTex;
        renderCamera.cullingMask = 0;
        renderCamera.backgroundColor = Color.clear;
        renderCamera.gameObject.SetActive(false);
        // These TextureView fields are private, so they are set through Set by name; each string
        // must match the field name exactly.
        Set(textureView, "_paintBrushShader", new Shader { name = "Paint/Brush" });
        Set(textureView, "_clearBrushShader", new Shader { name = "Paint/Clear" });
        Set(textureView, "_defaultBrushRawImage", brush);
        Set(textureView, "_defaultBrushTex", brush.texture);
        Set(textureView, "_defaultColor", Color.red);
        textureView._renderTex = renderTex;
        textureView._paintCanvas = Add<RawImage>(old, "PaintCanvas");
        textureView.renderCamera = renderCamera;

        // The paint mark starts hidden.
        uiMgr.mark = Add<Image>(old, "PaintMark");
        uiMgr.mark.gameObject.SetActive(false);

        var colorView = Node("ColorView", old);
        uiMgr.colorView = colorView.transform;
        // Each chip gets its colour first. Its click then calls TextureView.SelectColor with the
        // chip's image and UiMgr.SetChooseColor with the chip's RectTransform.
        var colors = new[] { ("Color_Red", Color.red), ("Color_Green", Color.green), ("Color_Blue", Color.blue) };
        foreach (var (name, color) in colors)
        {
            var chip = Button(colorView, name);
            chip.image.color = color;
            UnityEventTools.AddObjectPersistentListener<Image>(chip.onClick, textureView.SelectColor, chip.image);
            UnityEventTools.AddObjectPersistentListener<RectTransform>(chip.onClick, uiMgr.SetChooseColor, (RectTransform)chip.transform);
        }
        // The rainbow button has three persistent calls, run in the order added: SelectColor with
        // its image, SelectColor with true, then SetChooseColor.
        var rainbow = Button(colorView, "Rainbow");
        UnityEventTools.AddObjectPersistentListener<Image>(rainbow.onClick, textureView.SelectColor, rainbow.image);
        UnityEventTools.AddBoolPersistentListener(rainbow.onClick, textureView.SelectColor, true);
        UnityEventTools.AddObjectPersistentListener<RectTransform>(rainbow.onClick, uiMgr.SetChooseColor, (RectTransform)rainbow.transform);
        // The eraser calls SelectRemove and then SetChooseColor.
        var eraser = Button(colorView, "Eraser", textureView.SelectRemove);
        UnityEventTools.AddObjectPersistentListener<RectTransform>(eraser.onClick, uiMgr.SetChooseColor, (RectTransform)eraser.transform);
        var brushButton = Button(colorView, "Brush");
        UnityEventTools.AddObjectPersistentListener<RawImage>(brushButton.onClick, textureView.SelectBrush, brush);
        // The brush-size slider starts at 50. Its listener receives the slider itself rather than
        // the new value.
        var size = Add<Slider>(colorView, "BrushSize");
        size.value = 50;
        Label(Node("Background", size.gameObject), "Text", "");
        UnityEventTools.AddObjectPersistentListener<Slider>(size.onValueChanged, textureView.BrushSizeChanged, size);
        Button(colorView, "Clear", spriteMake.SetRemovePaint);

        uiMgr.activityObj = Node("ActivityObj", old);
        var activity = Node("ActivityButton", uiMgr.activityObj);
        uiMgr.activityButton = activity.transform;
        // SetActivity 0 is UI_Type.MakeSpriteMode.BEGINING_3. The playHistory and playAnimation
        // buttons both pass 1.
        Button(activity, "Painting", spriteMake.SetActivity, 0);
        Button(activity, "playHistory", spriteMake.SetActivity, 1);
        Button(activity, "playAnimation", spriteMake.SetActivity, 1);

        // Both leave buttons pass 2.
        uiMgr.leave1 = Button(old, "Leave", spriteMake.SetActivity, 2).transform;
        uiMgr.leave2 = Button(old, "Leave2", spriteMake.SetActivity, 2).transform;
        var step = Node("Step", old);
        uiMgr.step = step.transform;
        Button(step, "Next", spriteMake.NextPlan);
        Button(step, "Back", spriteMake.BeforePlan);

        var animation = Node("Animation", old);
        uiMgr.animation = animation.transform;
        // Anim_1 to Anim_3 pass 1 to 3 to SetObjAnimation, and the Figure button passes 4.
        for (int i = 1; i <= 3; i++) Button(animation, "Anim_" + i, spriteMake.SetObjAnimation, i);
        Button(old, "Figure", spriteMake.SetObjAnimation, 4);

        var history = Node("History", old);
        uiMgr.history = history.transform;
        var pngChange = history.AddComponent<PngChange>();
        // PngChange starts disabled and holds a back reference to SpriteMake.
        pngChange.enabled = false;
        pngChange.spriteMake = spriteMake;
        pngChange.favorite = Blank("favorite");
        pngChange.unFavorite = Blank("unFavorite");
        // HisCome and HisLeave call the same SetHistory method.
        uiMgr.hisCome = Button(history, "HisCome", uiMgr.SetHistory).transform;
        uiMgr.hisLeave = Button(history, "HisLeave", uiMgr.SetHistory).transform;
        Button(history, "PrevPng", pngChange.ChangeNextPng);
        Button(history, "NextPng", pngChange.ChangeBeforePng);
        // PngChange keeps the Favorite button's image, not the button.
        pngChange.favoriteButton = Button(history, "Favorite", pngChange.SetFavorite).image;
        pngChange.setFavorite = Label(history, "SetFavoriteText", "favourite");
        pngChange.chanelFavorite = Label(history, "ChanelFavoriteText", "not favourite");
        // The OnlyFavorite listener receives the toggle itself. Its check image is a child named
        // Check.
        var only = Add<Toggle>(history, "OnlyFavorite");
        pngChange.favoriteToggle = only;
        pngChange.chack = Add<Image>(only.gameObject, "Check");
        UnityEventTools.AddObjectPersistentListener<Toggle>(only.onValueChanged, pngChange.OnlyFavorite, only);
        Button(history, "Delete", pngChange.ClearThisTexture);
        pngChange.curPng = Label(history, "CurPng", "");
        pngChange.allPng = Label(history, "AllPng", "");

        // The share button calls SpriteMake.SendImage.
        uiMgr.share = Button(old, "Share", spriteMake.SendImage).transform;
        uiMgr.bg = Node("UiBg", old);
        uiMgr.plan = Add<Image>(old, "Plan").gameObject;
        uiMgr.animationPlan = Node("AnimationPlan", old);
        uiMgr.shouzhi = Node("Shouzhi", old);
        // Shouzhi is hidden by zero scale rather than by deactivation, so it stays active.
        uiMgr.shouzhi.transform.localScale = Vector3.zero;
        return painting;
    }

    /// <summary>
    /// Looks up a non-public instance field declared on the object's runtime type. If no such field
    /// exists, GetField gives null and the SetValue call throws NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Cell is the picker cell: a Toggle, its Image and a FileSelected. SimpleScrollSnap
    /// instantiates one Cell per item name under Content, puts it in the toggle group, and sets its
    /// number.
    /// </summary>
    static GameObject ScrollPrefab()
    {
        var cell = Engine.Prefab("Cell");
        var toggle = cell.AddComponent<Toggle>();
        toggle.targetGraphic = cell.AddComponent<Image>();
        cell.AddComponent<FileSelected>();

        var scroll = Engine.Prefab("Scroll");
        var snap = scroll.AddComponent<SimpleScrollSnap>();
        snap.cellPrefab = cell;
        snap.content = Node("Content", scroll).transform;
        snap.toggleGroup = scroll.AddComponent<ToggleGroup>();
        var chooseType = scroll.AddComponent<ChooseType>();
        chooseType.ScrollSnap = snap;
        // The four type arrays list item indices, so type 0 covers items 0 and 1.
        chooseType.type_0 = new[] { 0, 1 };
        chooseType.type_1 = new[] { 2 };
        chooseType.type_2 = new[] { 3 };
        chooseType.type_3 = new[] { 4 };
        var types = Node("Types", scroll, 0, -450);
        chooseType.chooseTypeButtons = new Transform[4];
        // Type button i calls ChooseType.SetType(i).
        for (int i = 0; i < 4; i++) chooseType.chooseTypeButtons[i] = Button(types, "Type_" + i, chooseType.SetType, i).transform;
        return scroll;
    }

    /// <summary>
    /// Builds a hidden question panel showing 6 and 7, with answers 36, 42 and 48. With chick true,
    /// each answer calls PlayerAuswer with its Text. Otherwise the second answer (index 1, 42)
    /// calls Correct and the others call UnCorrect.
    /// </summary>
    static Verification Gate(GameObject canvas, string name, bool chick)
    {
        var verification = Add<Verification>(canvas, name);
        var go = verification.gameObject;
        verification.chick = chick;
        verification.bg = Add<Image>(go, "GateBg");
        verification.q_1 = Label(go, "Q_1", "6");
        verification.q_2 = Label(go, "Q_2", "7");
        var answers = new[] { "36", "42", "48" };
        var texts = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            var b = Button(go, "Answer_" + (i + 1));
            texts[i] = Label(b.gameObject, "Text", answers[i]);
            if (chick) UnityEventTools.AddObjectPersistentListener<Text>(b.onClick, verification.PlayerAuswer, texts[i]);
            else UnityEventTools.AddPersistentListener(b.onClick, i == 1 ? (UnityAction)verification.Correct : verification.UnCorrect);
        }
        verification.a_1 = texts[0];
        verification.a_2 = texts[1];
        verification.a_3 = texts[2];
        Button(go, "CloseGate", verification.Close);
        go.SetActive(false);
        return verification;
    }

    static void MainScene()
    {
        var paint = Engine.Prefab("Paint");
        var mainCamera = Add<Camera>(paint, "Main Camera");
        // The MainCamera tag lets Camera.main find this camera, which Host uses to turn objects
        // into screen points.
        mainCamera.gameObject.tag = "MainCamera";
        mainCamera.transform.localPosition = new Vector3(0, 0, -10);
        // All layers except layer 8: 1 << 8 is 256, and ~256 clears only that bit.
        mainCamera.cullingMask = ~(1 << 8);
        mainCamera.backgroundColor = Color.white;
        // The UI camera's depth of 10 is higher, so it draws after this one.
        mainCamera.depth = 8;
        mainCamera.orthographicSize = 6;

        var limite = Engine.Prefab("limiteCamera");
        var limiteCamera = limite.AddComponent<Camera>();
        // The mask covers only the layer named Limite. If NameToLayer gave -1, C# would mask the
        // shift count, and 1 << -1 would select layer 31.
        limiteCamera.cullingMask = 1 << LayerMask.NameToLayer("Limite");
        limiteCamera.backgroundColor = Color.clear;

        var uiCameraObject = Engine.Prefab("UICamera");
        var uiCamera = uiCameraObject.AddComponent<Camera>();
        // Layer 5 is Unity's built-in UI layer.
        uiCamera.cullingMask = 1 << 5;
        uiCamera.depth = 10;

        var canvas = Engine.Prefab("Canvas");
        canvas.AddComponent<Canvas>().worldCamera = mainCamera;
        canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
        // The 1080-unit reference height becomes 10 world units.
        canvas.transform.localScale = Vector3.one * (10f / 1080f);

        var musicObject = Node("MusicMgr", canvas);
        var music = musicObject.AddComponent<MusicMgr>();
        // Three AudioSources sit on the same object, for background music, effects and voices.
        music.bgmAudioSource = musicObject.AddComponent<AudioSource>();
        music.effectAudioSource = musicObject.AddComponent<AudioSource>();
        music.peopleAudioSource = musicObject.AddComponent<AudioSource>();
        // The clip list holds five 60-second background tracks first, then five short effect
        // clips, in this order.
        music.audioClips = new List<AudioClip>
        {
            Clip("bgm", 60), Clip("bgm_1", 60), Clip("bgm_2", 60), Clip("bgm_3", 60), Clip("bgm_4", 60),
            Clip("touchButton", 0.3f), Clip("chooseColor", 0.3f), Clip("painting", 0.5f), Clip("scroll", 0.3f), Clip("chooseModel", 0.5f),
        };

        // Host.Message sends its messages through Unity_Player.instance.
        Add<Unity_Player>(canvas, "Unity_Player");
        var bg = Add<Image>(canvas, "Bg");
        // The ScrollRect on ScrollBg is shared: the makers get ScrollBg as bg, and GameSetting
        // gets its ScrollRect.
        var scrollBg = Node("ScrollBg", canvas);
        var scrollRect = scrollBg.AddComponent<ScrollRect>();

        var printScreen = Add<PrintScreen>(canvas, "PrintScreen");
        var ps = printScreen.gameObject;
        printScreen.myCamera = mainCamera;
        printScreen.imageLeft = Add<Image>(ps, "ImageLeft");
        printScreen.imageRight = Add<Image>(ps, "ImageRight");
        // Each half image is 960 by 1080, the left or right half of the reference screen.
        printScreen.imageLeft.rectTransform.sizeDelta = new Vector2(960, 1080);
        printScreen.imageRight.rectTransform.sizeDelta = new Vector2(960, 1080);
        printScreen.sprs_left = new[] { Blank("left_0"), Blank("left_1") };
        printScreen.sprs_right = new[] { Blank("right_0"), Blank("right_1") };
        var sides = Node("Sides", ps);
        printScreen.spriteLeft = Add<SpriteRenderer>(sides, "SpriteLeft");
        printScreen.spriteRight = Add<SpriteRenderer>(sides, "SpriteRight");
        printScreen.biPos = Node("BiPos", ps);
        printScreen.xian = Node("Xian", ps).transform;
        printScreen.xian2 = Node("Xian2", ps).transform;
        printScreen.change1 = Node("Change1", ps).transform;
        printScreen.change2 = Node("Change2", ps).transform;

        var changeScene = Add<ChangeScene>(canvas, "ChangeScene");
        changeScene.bg = bg;
        changeScene.bgs = new[] { Blank("bg_0"), Blank("bg_1") };
        changeScene.printScreen = printScreen;
        // uis is a two-slot array left empty here.
        changeScene.uis = new GameObject[2];
        var changeButtons = Node("ChangeButtons", canvas);
        changeScene.changeButton = changeButtons.transform;
        // List0 and List1 call ChangeUI with 0 and 1. List1's transform is also kept as
        // newChangeScence.
        Button(changeButtons, "List0", changeScene.ChangeUI, 0);
        changeScene.newChangeScence = Button(changeButtons, "List1", changeScene.ChangeUI, 1).transform;

        // VerAllPngs has a fixed correct answer, while VerPlayer passes the chosen answer's text
        // to PlayerAuswer.
        var verAllPngs = Gate(canvas, "VerAllPngs", false);
        var verPlayer = Gate(canvas, "VerPlayer", true);

        var mark = Add<Image>(canvas, "Mark");
        mark.gameObject.SetActive(false);
        // One scroll prefab, mark, ScrollBg and pair of gates are shared by both makers.
        var scroll = ScrollPrefab();
        for (int i = 0; i < 2; i++)
        {
            var maker = Add<ModleMaker>(canvas, "ModleMaker_" + i);
            maker.myNumber = i;
            // Each maker gets its own copy of its list, so changes to itemName do not reach
            // Scene.lists.
            maker.itemName = new List<string>(lists[i]);
            maker.mark = mark;
            maker.changeScene = changeScene;
            maker.bg = scrollBg;
            maker.scroll = scroll;
            maker.verAllPngs = verAllPngs.gameObject;
            maker.verPlayer = verPlayer.gameObject;
            maker.uiCamera = uiCamera;
        }

        var setting = Button(canvas, "OpenSetting");
        var gameSetting = setting.gameObject.AddComponent<GameSetting>();
        // OpenSetting carries its own GameSetting; it calls SettingDisplay(true), and CloseSetting
        // calls it with false.
        UnityEventTools.AddBoolPersistentListener(setting.onClick, gameSetting.SettingDisplay, true);
        gameSetting.scrollRect = scrollRect;
        gameSetting.verificationObj = verAllPngs.gameObject;
        gameSetting.mark = Add<Image>(canvas, "SettingMark");
        gameSetting.mark.gameObject.SetActive(false);
        gameSetting.markiOS = Add<Image>(canvas, "MarkiOS");
        // The settings panel is placed at y -1040, below the canvas centre.
        var plan = Node("SettingPlan", canvas, 0, -1040);
        gameSetting.settingPlan = plan.transform;
        Button(plan, "CloseSetting", gameSetting.SettingDisplay, false);
        foreach (var (name, call) in new (string, UnityAction<Slider>)[] { ("MusicVolume", gameSetting.SetBGMVolume), ("EffectVolume", gameSetting.SetEffectVolume) })
        {
            var slider = Add<Slider>(plan, name);
            slider.value = 1;
            // Both volume sliders start at 1, and each listener receives its slider.
            UnityEventTools.AddObjectPersistentListener(slider.onValueChanged, call, slider);
        }
        Button(plan, "Languages", gameSetting.DisplayLanguage, true);
        var languageList = Add<Image>(plan, "LanguageList");
        // The language list is hidden by zero scale.
        languageList.transform.localScale = Vector3.zero;
        gameSetting.languageDisplay = languageList;
        var languageGroup = languageList.gameObject.AddComponent<ToggleGroup>();
        var languages = new[] { "English", "中文", "Français" };
        gameSetting.toggles = new Image[languages.Length];
        for (int i = 0; i < languages.Length; i++)
        {
            var toggle = Add<Toggle>(languageList.gameObject, "Language_" + i);
            toggle.group = languageGroup;
            // Each language toggle also has a Button. Host.Click prefers the Button, so clicking
            // Language_i calls ChangeLanguage(i) instead of switching the toggle.
            var button = toggle.gameObject.AddComponent<Button>();
            UnityEventTools.AddIntPersistentListener(button.onClick, gameSetting.ChangeLanguage, i);
            // GameSetting.toggles holds the checkmark images, not the Toggles.
            gameSetting.toggles[i] = Add<Image>(Node("Background", toggle.gameObject), "Checkmark");
            Label(toggle.gameObject, "Label", languages[i]);
        }
        Button(plan, "ClearAll", gameSetting.ClearAllPngs);
        var subscribe = Button(plan, "Subscribe");
        // The Subscribe button calls CalliOS with "appSubscribeState".
        UnityEventTools.AddStringPersistentListener(subscribe.onClick, gameSetting.CalliOS, "appSubscribeState");
        // Each font array is in the order of the language toggles (English, Chinese, French), and
        // each label starts with the English entry. Title goes on the canvas and SettingTitle on
        // the settings panel.
        foreach (var (name, fonts) in new[] { ("Title", new[] { "Colouring", "涂色", "Coloriage" }), ("SettingTitle", new[] { "Settings", "设置", "Réglages" }) })
            Label(name == "Title" ? canvas : plan, name, fonts[0]).gameObject.AddComponent<FontChange>().fonts = fonts;

        var rawTest = Add<RawImage>(canvas, "RawImageTest");
        rawTest.gameObject.AddComponent<rawImageTest>();

        // The camera roots and the canvas are handed to the engine together as the loaded scene.
        Engine.LoadScene(paint, limite, uiCameraObject, canvas);
    }
}

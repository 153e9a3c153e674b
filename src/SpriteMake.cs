/*
 * Runs a colouring scene for one model, in which the user paints one outlined part at a time until
 * enough of it is covered to move on. It loads the model's TouchInfo settings and its armature
 * prefab from Resources, then builds two copies of the armature: one shows the outline ("Limite")
 * and one shows the painted result ("Paint"). The "limiteCamera" renders into a render texture
 * that is read back to find the paintable area of each part. SetActivity(0) has to run before
 * painting starts, because it assigns that render texture and then starts the first part. After
 * that, each mouse release can start a coverage check that may call NextPlan, which stores the
 * painting, fades the outline and starts SetBgDisplay for the next part, until the last part ends
 * painting and the finished model is animated.
 */
using DragonBones;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SpriteMake : MonoBehaviour
{
    /// <summary>
    /// Parent transform under which both armature copies are instantiated.
    /// </summary>
    public Transform meshParent;

    public TextureView textureView;

    /// <summary>
    /// Background image; Start gives it the colour from the loaded TouchInfo.
    /// </summary>
    public Image bg;

    /// <summary>
    /// Resources folder prefix for the model's TouchInfo, ArmatureObj and _tex_O assets. It is also
    /// the key into the LoadRes and FileSelected texture caches.
    /// </summary>
    public string modleName;

    /// <summary>
    /// Render target of the "limiteCamera", taken in SetActivityDelay case 0 and read back by
    /// GetRectSize.
    /// </summary>
    private RenderTexture renderTexture;

    private TextureResMgr TextureRes;

    private AnimationPlay animationPlay;

    public RawImage rawImage;

    /// <summary>
    /// Index of the part being painted, used into TextureRes.SpriteInfos and into each per-part
    /// array of touchInfo.
    /// </summary>
    private int _CurSprite = 0;

    /// <summary>
    /// Lets SetObjAnimation(4) play at the pointer; it is set only once the finished model is
    /// shown.
    /// </summary>
    private bool canPlayAnimation = false;

    /// <summary>
    /// Set once ChangeSpriteRenender runs past the last paintable part. It then keeps SetBgDisplay
    /// from pasting a part or creating touch data, and InitPaintObject clears it again.
    /// </summary>
    private bool paintOver = false;

    /// <summary>
    /// True from a mouse release until the next press; CompleteAnalyze scores coverage only if it
    /// stays true through the whole wait.
    /// </summary>
    private bool canChick = false;

    private TouchInfo touchInfo;

    private GameObject tmpPaint;

    private GameObject tmpLimite;

    /// <summary>
    /// Fully transparent texture the size of the screen, built once by InitMesh and reused on later
    /// entries.
    /// </summary>
    private Texture2D transparentTexture;

    /// <summary>
    /// Screen-space bounds of the current part, set by SetTextureRect and passed to
    /// TouchPosAnalyze.
    /// </summary>
    private Rect curTextureRect;

    //初始化的时候画布的大小
    public static Vector2 displaySize = new Vector2(1920, 1080);

    //输出画布的大小
    public static Vector2 SetSize = Vector2.one;

    /// <summary>
    /// Design resolution in which the per-part bounds of touchInfo are written; ChickFormPixels
    /// scales from it to the screen.
    /// </summary>
    private float setWidth = 1920;

    private float setHight = 1080;

    void Awake()
    {
        displaySize = new Vector2(Screen.width, Screen.height);
        // On a 1920x1080 screen this gives (2, 2), the ratio to a 960x540 reference.
        SetSize = displaySize / new Vector2(960, 540);
    }

    public void SendImage()
    {
        PrintScreen.instance.PrintObj(touchInfo.texSize);
    }

    void Start()
    {


        // The TouchInfo text asset must exist for modleName, because its text is read directly.
        TextAsset textAsset = Resources.Load(modleName + "/TouchInfo") as TextAsset;
        touchInfo = JsonUtility.FromJson<TouchInfo>(textAsset.text);

        GetComponent<Canvas>().worldCamera = Camera.main;
        InitArmature();

        bg.color = touchInfo.BgColor;

    }

    /// <summary>
    /// Both branches put the canvas in ScreenSpaceCamera mode; only when isState is false does the
    /// coroutine then wait one frame before it ends.
    /// </summary>
    IEnumerator SetCamera()
    {
        if (UiMgr.instance.isState)
        {
            GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;

        }
        else
        {
            GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
            yield return 0;
        }
    }

    void InitArmature()
    {
        // The outline copy, together with its direct children, is moved to the "Limite" layer. Its
        // sorting order of 1 puts it below the paint copy at 2.
        tmpLimite = Instantiate((GameObject)Resources.Load(modleName + "/ArmatureObj"), meshParent);
        tmpLimite.name = "Limite";
        tmpLimite.layer = LayerMask.NameToLayer("Limite");
        tmpLimite.GetComponent<UnityArmatureComponent>().sortingOrder = 1;
        foreach (Transform child in tmpLimite.transform)
        {
            child.gameObject.layer = LayerMask.NameToLayer("Limite");
        }

        tmpPaint = Instantiate((GameObject)Resources.Load(modleName + "/ArmatureObj"), meshParent);
        tmpPaint.name = "Paint";
        tmpPaint.GetComponent<UnityArmatureComponent>().sortingOrder = 2;

        // The paint copy's mesh renderer is handed to LoadRes as its material field.
        LoadRes.instance.material = PaintMesh;

        UiMgr.instance.SetActivityButton(modleName, true);

        // The animation driver gets both armature roots, the parents of the two mesh renderers,
        // and starts stopped.
        animationPlay = new AnimationPlay(PaintMesh.transform.parent, LimitMesh.transform.parent);
        animationPlay.StopAnimation();

        StartCoroutine(SetCamera());
    }

    /// <summary>
    /// Resets both meshes, builds a fresh TextureResMgr for the model and starts the first part
    /// through SetBgDisplay with isfirst set.
    /// </summary>
    void InitPaintObject()
    {
        InitMesh();

        paintOver = false;

        TextureRes = new TextureResMgr(rawImage, modleName);

        TextureRes.AddListSprite(modleName);

        MusicMgr.instance.LoadMusic(modleName, _CurSprite);

        StartCoroutine(SetBgDisplay(LimitMesh, TextureRes.SpriteInfos[_CurSprite],true));

        textureView._paintCanvas.DOColor(Color.white, 1);
        canPlayAnimation = false;

    }

    void InitMesh()
    {
        // Built only on the first call, at the screen size recorded in Awake.
        if (transparentTexture == null)
        {
            Color[] colors = new Color[(int) displaySize.x * (int) displaySize.y];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = new Color(0, 0, 0, 0);
            }

            transparentTexture = new Texture2D((int) displaySize.x, (int) displaySize.y);
            transparentTexture.SetPixels(colors);
            transparentTexture.Apply();
        }

        // Puts both armature roots back at the origin, fully opaque and transparent-textured, so
        // nothing from an earlier session shows.
        LimitMesh.transform.parent.localPosition = Vector3.zero;
        PaintMesh.transform.parent.localPosition = Vector3.zero;

        LimitMesh.material.SetColor("_Color", new Color(1, 1, 1, 1));
        PaintMesh.material.SetColor("_Color", new Color(1, 1, 1, 1));
        PaintMesh.material.SetTexture("_MainTex", transparentTexture);
        LimitMesh.material.SetTexture("_MainTex", transparentTexture);
    }

    public void SetPaintMesh(Texture2D newPaint)
    {
    }

    /// <summary>
    /// Maps a button number to an animation. 1 and 2 play am_01 and am_02, 3 plays am_03 at the
    /// screen centre, and 4 plays am_03 at the pointer only while canPlayAnimation is set. Any
    /// other number does nothing.
    /// </summary>
    public void SetObjAnimation(int n)
    {
        string name = null;
        switch (n)
        {
            case 1:
                name = "am_01";
                break;
            case 2:
                name = "am_02";
                break;
            case 3:
                animationPlay.PlayArmature("am_03", new Vector2(Screen.width / 2, Screen.height / 2), 1, 2);
                break;
            case 4:
                if (canPlayAnimation)
                {
                    animationPlay.PlayArmature("am_03", Input.mousePosition, 1, 2);
                }

                return;
        }

        if (name != null)
        {
            animationPlay.PlayArmature(name);
        }
    }

    /// <summary>
    /// A release sets canChick and starts a coverage check when painting is allowed; a press clears
    /// it. A check that started earlier therefore ends without scoring if the user touches again
    /// within two seconds.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {

            canChick = true;
            if (textureView != null)
            {
                if (textureView.touchPos != null && textureView.canPaint)
                {
                    StartCoroutine(CompleteAnalyze());

                }

            }

        }

        if (Input.GetMouseButtonDown(0))
        {
            canChick = false;
        }
    }

    /// <summary>
    /// Clears the current part's coverage and painting and disables both step buttons until the
    /// next coverage check.
    /// </summary>
    public void SetRemovePaint()
    {

        textureView.touchPos.ResetComplete();
        UiMgr.instance.SetStepNextEnable(false);
        UiMgr.instance.SetStepBackEnable(false);
        StartCoroutine(textureView.ClearRender());
    }

    /// <summary>
    /// Entry for the three modes: 0 starts painting, 1 shows the finished model and 2 leaves.
    /// Before the switch it removes any extra background and hides the activity button.
    /// </summary>
    public void SetActivity(int n)
    {
        if (UiMgr.instance.newBg != null)
        {
            Destroy(UiMgr.instance.newBg);
        }
        MusicMgr.instance.PlayEffect(MusicMgr.AudioClipType.TouchButton);
        UiMgr.instance.SwitchOver();
        UiMgr.instance.SetActivityButton(false);
        StartCoroutine(SetActivityDelay(n));
    }

    IEnumerator SetActivityDelay(int n, float time = 0)
    {
        yield return new WaitForSeconds(time);
        switch (n)
        {
            case 0:

                // Taken before InitPaintObject, because the first SetBgDisplay reads this texture
                // back through SaveLimiteTextureInRam.
                renderTexture = RenderTexture.GetTemporary((int) displaySize.x, (int) displaySize.y, 24);
                GameObject.Find("limiteCamera").GetComponent<Camera>().targetTexture = renderTexture;
                yield return new WaitForSeconds(1);

                InitPaintObject();
                UiMgr.instance.Setleave(true);
                UiMgr.instance.SetStep(true);
                yield return new WaitForSeconds(1);
                UiMgr.instance.SetColorView(true);

                break;
            case 1:
                yield return new WaitForSeconds(1);
                MakeAnimation();
                canPlayAnimation = true;
                UiMgr.instance.Setleave(true);
                UiMgr.instance.SetColorView(false);
                UiMgr.instance.SetStep(false);
                UiMgr.instance.SetAnimationButton(true, modleName);
                UiMgr.instance.SetShare(true);
                break;
            case 2:
                canPlayAnimation = false;
                UiMgr.instance.Setleave(false);
                UiMgr.instance.SetColorView(false);
                UiMgr.instance.SetStep(false);
                UiMgr.instance.SetAnimationButton(false, modleName);
                // Leaving detaches the render texture from the camera before the paint view is
                // reset.
                GameObject.Find("limiteCamera").GetComponent<Camera>().targetTexture = null;
                yield return new WaitForSeconds(0.9f);
                textureView.InitData();
                ModleMaker.instance.LeavePaint();
                break;
        }
    }

    /// <summary>
    /// Same as SetActivityDelay case 1 but without the wait or the share button. It is reached when
    /// stepping runs past the last part.
    /// </summary>
    void PaintOver()
    {
        MakeAnimation();
        canPlayAnimation = true;
        UiMgr.instance.Setleave(true);
        UiMgr.instance.SetColorView(false);
        UiMgr.instance.SetStep(false);
        UiMgr.instance.SetAnimationButton(true, modleName);
    }

    /// <summary>
    /// Waits up to two seconds, one frame per step, and stops early as soon as a press clears
    /// canChick; only a wait that is never interrupted goes on to score coverage.
    /// </summary>
    IEnumerator CompleteAnalyze()
    {
        for (float time = 2; time > 0 && canChick; time -= Time.deltaTime)
        {
            yield return 1;
        }

        if (canChick)
        {
            if (!paintOver)
            {
                if (textureView.canPaint)
                {
                    // The returned coverage is compared against touchInfo.Complete at the current
                    // index in the thresholds below.
                    float percent = textureView.touchPos.ChickComplete();

                    if (percent > 0.1f && _CurSprite > 0)
                    {
                        UiMgr.instance.SetStepBackEnable(true);
                    }

                    // With Complete 0.8, Next is enabled above 0.6 and the step advances by itself
                    // at 0.8. Back is enabled above 0.1 when there is a previous part.
                    if (percent > touchInfo.Complete[_CurSprite] - 0.2f)
                    {
                        UiMgr.instance.SetStepNextEnable(true);

                        if (percent >= touchInfo.Complete[_CurSprite])
                        {
                            UiMgr.instance.SetStepBackEnable(false);
                            NextPlan();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the finished model. It hides the paint canvas and the outline, sizes the armature for
    /// the current state, picks a texture for the paint mesh, then plays am_over followed by am_03.
    /// </summary>
    private void MakeAnimation()
    {
        if (animationPlay == null)
        {
            animationPlay = new AnimationPlay(PaintMesh.transform.parent, LimitMesh.transform.parent);
        }

        textureView._paintCanvas.DOColor(new Color(1, 1, 1, 0), 1);
        if (UiMgr.instance.isState)
        {
            animationPlay.SetObjSize(1, 1);
        }
        else
        {
            animationPlay.SetObjSize(0.5f, 1);
        }
        LimitMesh.material.SetColor("_Color", new Color(1, 1, 1, 0));
        PaintMesh.material.SetColor("_Color", new Color(1, 1, 1, 1));
        // Texture choice: LoadRes's cached texture is used when painting has not just ended. If
        // LoadRes has no entry, the model's _tex_O texture is loaded, copied once into
        // FileSelected.materialDic and used. When paintOver is set and LoadRes has an entry, the
        // texture already on the mesh stays.
        if (!paintOver && LoadRes.instance.textureDir.ContainsKey(modleName))
        {
            PaintMesh.material.SetTexture("_MainTex", LoadRes.instance.textureDir[modleName]);
        }
        else
        {
            if (!LoadRes.instance.textureDir.ContainsKey(modleName))
            {
                if (!FileSelected.materialDic.ContainsKey(modleName))
                {

                    FileSelected.materialDic.Add(modleName, Instantiate(Resources.Load<Texture2D>(modleName + "/" + modleName + "_tex_O")));
                }
   
                PaintMesh.material.SetTexture("_MainTex", FileSelected.materialDic[modleName]);
            }
        }

        // Runs after am_over, playing am_03 at a third of the screen width and half its height.
        Action callBack = () =>
        {
            animationPlay.PlayArmature("am_03", new Vector2(Screen.width / 3, Screen.height / 2), 1, 2);
        };
        animationPlay.PlayArmature("am_over", 1,callBack);
    }

    /// <summary>
    /// Puts the same texture on both the paint and outline meshes.
    /// </summary>
    public void ChangePng(Texture2D texture)
    {
        Debug.LogError("name: " + texture.name);
        //修改原料
        PaintMesh.material.SetTexture("_MainTex", texture);
        LimitMesh.material.SetTexture("_MainTex", texture);
    }

    /// <summary>
    /// Copies the whole render texture into a new Texture2D kept in rectTexture, which
    /// ChickFormPixels scans. RenderTexture.active is left pointing at the source.
    /// </summary>
    private Texture2D GetRectSize(RenderTexture texture)
    {
        Debug.LogWarning("GetRectSize");

        int width = texture.width;
        int height = texture.height;
        rectTexture = new Texture2D(width, height);
        rectTexture.name = "GetRectSize";
        RenderTexture.active = texture;
        rectTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        rectTexture.Apply();

        return rectTexture;
    }

    /// <summary>
    /// Uses a preset rectangle from touchInfo.rect when one exists for the part and its x is above
    /// 1, converted by ChangeForSceen. Otherwise it measures the part from pixels, which needs
    /// rectTexture from GetRectSize first.
    /// </summary>
    void SetTextureRect()
    {
        if (touchInfo.rect != null)
        {
            Debug.LogWarning("_CurSprite:" + _CurSprite);
            if (touchInfo.rect.Length > _CurSprite)
            {
                if (touchInfo.rect[_CurSprite].x > 1)
                {
                    curTextureRect = TouchInfo.ChangeForSceen(touchInfo.rect[_CurSprite]);
                }
                else
                {
                    ChickFormPixels();
                }
            }
            else
            {
                ChickFormPixels();
            }
        }
        else
        {
            ChickFormPixels();
        }

        Debug.LogError(" curTextureRect  xMax: " + curTextureRect.xMax + " xMin: " + curTextureRect.xMin + " yMax: " + curTextureRect.yMax + " yMin: " + curTextureRect.yMin);
    }

    void ChickFormPixels()
    {
        Color[] pixels = rectTexture.GetPixels();

        int xMin = rectTexture.width;
        int yMin = rectTexture.height;
        int xMax = 0;
        int yMax = 0;

        // Bounds are scaled around the screen centre by the height ratio. On a 1280x720 screen,
        // dis is about 0.667, so an x_Min of 1160 maps to (1160 − 960) × 0.667 + 640 ≈ 773.
        float dis = Screen.height / setHight;
        // Preset bounds are used only when all four arrays exist and none of them holds -1 at the
        // current index.
        if (touchInfo.x_Max != null && touchInfo.x_Min != null && touchInfo.y_Max != null && touchInfo.y_Min != null)
        {
            if (touchInfo.x_Max[_CurSprite] != -1 && touchInfo.x_Min[_CurSprite] != -1
                                                  && touchInfo.y_Max[_CurSprite] != -1 && touchInfo.y_Min[_CurSprite] != -1
            )
            {
                xMin = (int)((touchInfo.x_Min[_CurSprite] - setWidth / 2) * dis + Screen.width / 2);
                yMin = (int)((touchInfo.y_Min[_CurSprite] - setHight / 2) * dis + Screen.height / 2);
                xMax = (int)((touchInfo.x_Max[_CurSprite] - setWidth / 2) * dis + Screen.width / 2);
                yMax = (int)((touchInfo.y_Max[_CurSprite] - setHight / 2) * dis + Screen.height / 2);

            }else
            {
                // The fallback scan counts pixels with alpha above 0.9 when the arrays exist, or
                // above 0.5 when they are absent. The column is i % width and the row is i /
                // width, with Unity's GetPixels rows starting from the bottom. Because of the
                // else-if, a pixel can raise a maximum only when it did not lower the minimum.
                for (int i = 0; i < pixels.Length; i++)
                {
                    if (pixels[i].a > 0.9f)
                    {
                        if (i % rectTexture.width < xMin)
                        {
                            xMin = (i % rectTexture.width);
                        }
                        else if (i % rectTexture.width > xMax)
                        {
                            xMax = (i % rectTexture.width);
                        }

                        if (i / rectTexture.width < yMin)
                        {
                            yMin = i / rectTexture.width;
                        }
                        else if (i / rectTexture.width > yMax)
                        {
                            yMax = i / rectTexture.width;
                        }
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < pixels.Length; i++)
            {
                if (pixels[i].a > 0.5f)
                {
                    if (i % rectTexture.width < xMin)
                    {
                        xMin = (i % rectTexture.width);

                    }
                    else if (i % rectTexture.width > xMax)
                    {
                        xMax = (i % rectTexture.width);
                    }

                    if (i / rectTexture.width < yMin)
                    {
                        yMin = i / rectTexture.width;

                    }
                    else if (i / rectTexture.width > yMax)
                    {
                        yMax = i / rectTexture.width;
                    }
                }
            }

        }
        // If no pixel passes, xMin stays at the texture width and xMax at 0, so the width comes
        // out negative.
        curTextureRect = new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
    }

    /// <summary>
    /// Advances to the next part, skipping names that start with "z_" by recursion. Reaching the
    /// last index ends painting: with spriteCount 5, parts 0 to 3 are painted, and stepping from 3
    /// to 4 sets paintOver, keeps 4, runs PaintOver and returns false.
    /// </summary>
    bool ChangeSpriteRenender()
    {
        _CurSprite++;
        if (_CurSprite >= TextureRes.spriteCount - 1)
        {
            paintOver = true;
            _CurSprite = TextureRes.spriteCount - 1;
            PaintOver();
            return false;
        }
        if (TextureRes.SpriteInfos[_CurSprite].name.StartsWith("z_"))
        {
            return ChangeSpriteRenender();
        }
        return true;
    }

    /// <summary>
    /// The end branch is taken only when the index is still at or past the last part after
    /// decrementing; in every other case, including landing on part 0, the method returns true.
    /// </summary>
    bool ChangeSpriteBeforeRenender()
    {
        _CurSprite--;
        if (_CurSprite >= TextureRes.spriteCount - 1)
        {
            paintOver = true;
            _CurSprite = TextureRes.spriteCount - 1;
            PaintOver();
            return false;
        }
        // Back passes over "z_" parts as well, down to the first part.
        if (_CurSprite > 0 && TextureRes.SpriteInfos[_CurSprite].name.StartsWith("z_"))
        {
            return ChangeSpriteBeforeRenender();
        }
        return true;
    }

    void InitPaintView()
    {
        textureView.InitData();
    }

    /// <summary>
    /// Snapshots the outline render into textureView.tex, which the brush material and
    /// InitTouchPosData then use.
    /// </summary>
    void SaveLimiteTextureInRam()
    {
        Debug.Log("SaveLimiteTextureInRam");

        textureView.tex = GetRectSize(renderTexture);
        textureView.UpdateBrushMaterial();
    }

    /// <summary>
    /// Needs curTextureRect and textureView.tex for the current part, so it runs after
    /// SaveLimiteTextureInRam and SetTextureRect. The cell counts and ratio come from the per-part
    /// touchInfo arrays.
    /// </summary>
    void InitTouchPosData()
    {
        textureView.touchPos = new TouchPosAnalyze(curTextureRect,
            touchInfo.WidthCell[_CurSprite],
            touchInfo.HightCell[_CurSprite],
            touchInfo.Ratio[_CurSprite]
        );
        textureView.touchPos.IniteTexturePos(textureView.tex);
    }

    /// <summary>
    /// Copies TextureRes.CurPng's pixels into a new texture for the paint mesh. If slow is set, it
    /// fades in from transparent over one second; once painting is over, the PNG is also saved
    /// locally.
    /// </summary>
    void DisplayPaintTexture(bool slow = false)
    {
        Debug.LogWarning("IniteTexture2");

        displayPaintTexture = new Texture2D(TextureRes.CurPng.width, TextureRes.CurPng.height);
        displayPaintTexture.SetPixels(TextureRes.CurPng.GetPixels());
        displayPaintTexture.Apply();


        if (slow)
        {
            PaintMesh.material.SetColor("_Color", new Color(1, 1, 1, 0));
            PaintMesh.material.DOColor(Color.white, 1);
        }

        PaintMesh.material.SetTexture("_MainTex", displayPaintTexture);

        if (paintOver)
        {
            TextureRes.SavePngInLocal(modleName);
        }
    }

    /// <summary>
    /// Latest read-back of the outline render, written by GetRectSize.
    /// </summary>
    Texture2D rectTexture;
    Texture2D displayPaintTexture;
    Texture2D paintTexture;
    Texture2D BgTexture;

    /// <summary>
    /// The painted result is rendered and stored with the current rect and outline before the index
    /// advances. StopAllCoroutines ends any pending coverage checks, the calling one included, and
    /// any SetBgDisplay still waiting. Painting then stays off until SetBgDisplay turns it back on.
    /// </summary>
    public void NextPlan()
    {
        textureView.touchPos.InitComplete();
        UiMgr.instance.SetStepNextEnable(false);
        paintTexture = null;
        textureView.RenederToTexture(out paintTexture);
        TextureRes.SetCurSprite(1, curTextureRect, paintTexture, textureView.tex);
        ChangeLimite(ChangeSpriteRenender());
        StopAllCoroutines();
        textureView.canPaint = false;
    }
    public void BeforePlan()
    {
        textureView.touchPos.InitComplete();
        UiMgr.instance.SetStepNextEnable(false);
        UiMgr.instance.SetStepBackEnable(false);
        // Deletes the stored texture at the index below the current one before stepping back.
        TextureRes.DeleteTextureInPng(_CurSprite - 1);
        ChangeLimite(ChangeSpriteBeforeRenender());
        StopAllCoroutines();
        textureView.canPaint = false;
    }
    /// <summary>
    /// Shows the latest painted texture, then fades the outline out over one second before starting
    /// the next part or the end.
    /// </summary>
    void ChangeLimite(bool setNextLimit)
    {
        DisplayPaintTexture();
        if (setNextLimit)
        {
            LimitMesh.material.DOColor(new Color(1, 1, 1, 0), 1).OnComplete(NextStepAnimation);
        }
        else
        {
            LimitMesh.material.DOColor(new Color(1, 1, 1, 0), 1).OnComplete(EndStepAnimation);
        }
    }

    void EndStepAnimation()
    {
        InitPaintView();
        animationPlay.PlayArmature("am_over");
        // Index -1 asks the music manager for the closing track rather than a part's track.
        MusicMgr.instance.LoadMusic(modleName, -1);
    }

    /// <summary>
    /// Plays the part's own intro when the armature has one, such as "am_2" for part 2, and then
    /// shows the part's outline; without one, the outline is shown at once.
    /// </summary>
    void NextStepAnimation()
    {
        InitPaintView();
        Action callBack = () =>
        {
            StartCoroutine(SetBgDisplay(LimitMesh, TextureRes.SpriteInfos[_CurSprite]));
        };
        MusicMgr.instance.LoadMusic(modleName, _CurSprite);
        if (animationPlay.haveAnimation("am_" + _CurSprite))
        {
            animationPlay.PlayArmature("am_" + _CurSprite, 1,callBack);
        }
        else
        {
            callBack();
        }
    }

    /// <summary>
    /// Looked up on every access, so InitArmature must have run first.
    /// </summary>
    MeshRenderer PaintMesh
    {
        get { return tmpPaint.GetComponentInChildren<MeshRenderer>(); }
    }

    MeshRenderer LimitMesh
    {
        get { return tmpLimite.GetComponentInChildren<MeshRenderer>(); }
    }

    /// <summary>
    /// Builds the outline for one part: a PngSize square cleared to transparent, with the part's
    /// region of mainTexture pasted at the same position unless painting is over.
    /// </summary>
    IEnumerator SetBgDisplay(MeshRenderer mesh,TextureResMgr.TextureInfo info, bool isfirst = false)
    {
        Color[] partColors = TextureResMgr.instance.mainTexture.GetPixels(info.x, info.y, info.width, info.height);
        BgTexture = new Texture2D(TextureResMgr.instance.PngSize, TextureResMgr.instance.PngSize);
        Color[] pixels = BgTexture.GetPixels();
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = new Color(0, 0, 0, 0);
        }
        BgTexture.SetPixels(pixels);

        if (!paintOver)
        {
            BgTexture.SetPixels(info.x, info.y, info.width, info.height, partColors);
        }
       
        BgTexture.Apply();

        mesh.material.SetTexture("_MainTex", BgTexture);
        rawImageTest.instance.SetRawImage((Texture2D)mesh.material.GetTexture("_MainTex"));

        // First part: fades the outline and paint in, then captures and measures it once the fade
        // is done.
        if (isfirst)
        {
            textureView.InitData();
            mesh.material.SetColor("_Color", new Color(1, 1, 1, 0));
            mesh.material.DOColor(Color.white, 1);
            DisplayPaintTexture(true);

            animationPlay.PlayArmature("am_0");

            yield return new WaitForSeconds(1);

            SaveLimiteTextureInRam();

            InitPaintView();

            SetTextureRect();

            InitTouchPosData();
            textureView.canPaint = true;
        }
        else
        {
            // Later parts raise the outline above the paint copy and fade it back from the
            // transparency left by ChangeLimite. The 1.5-second wait outlasts that one-second fade
            // before the capture.
            LimitMesh.transform.parent.gameObject.GetComponent<UnityArmatureComponent>().sortingOrder = 3;
            mesh.material.DOColor(Color.white, 1);
            yield return new WaitForSeconds(1.5f);
            SaveLimiteTextureInRam();

            SetTextureRect();


            if (!paintOver)
            {
                InitTouchPosData();
                textureView.canPaint = true;
            }
            Resources.UnloadUnusedAssets();
        }

    }

    void OnDestroy()
    {
        // Releases the render texture taken in SetActivityDelay case 0.
        Destroy(renderTexture);
    }
}

/*
 * Builds and switches the artwork selection scroll for one of up to two scene slots, chosen by
 * myNumber. On Start each slot waits myNumber seconds, registers itself in instances and becomes
 * current. It then creates the shared LoadRes if none exists and has it load the previews named in
 * itemName; once loading ends, InitScroll builds the scroll from the scroll prefab. EnterPaint and
 * MakrPaint hide the scroll behind a fade and open the "Painting" prefab. LeavePaint and
 * ResetScroll fade back, rebuild the scroll with NewScroll and notify ChangeScene and
 * Unity_Player.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class ModleMaker : MonoBehaviour
{
    public static ModleMaker[] instances = new ModleMaker[2];
    private static int nowIns=0;
    /// <summary>
    /// Setting this stores the index and points instance at that slot in one step, so the slot must
    /// already be filled.
    /// </summary>
    static public int NowIns {
        set
        {
            instance = instances[nowIns = value];
        }
        get { return nowIns; }
    }
    public int myNumber;
    public List<string> itemName;
    public Image mark;
    public ChangeScene changeScene;
    public GameObject bg;
    public GameObject scroll;
    public GameObject verAllPngs;
    public GameObject verPlayer;
    GameObject insPaint;
    GameObject insScroll;
    public static ModleMaker instance;
    public Camera uiCamera;
    private void Start()
    {
        string itemNames = "";
        foreach (var tmp in itemName)
        {
            itemNames += tmp + ",";
        }
        Debug.LogWarning(itemNames);
        StartCoroutine(MakeMySelf());
    }
    /// <summary>
    /// 开始场景时调用加载资源
    /// </summary>
    IEnumerator MakeMySelf()
    {
        // Waiting myNumber seconds staggers the two slots, so slot 0 registers and starts loading
        // about a second before slot 1.
        yield return new WaitForSeconds(myNumber);
        instances[myNumber] = this;
        NowIns = myNumber;
        // LoadRes is shared, so only the first slot to reach this point creates it.
        if (LoadRes.instance == null)
        {
            LoadRes.instance = new LoadRes();
        }
        // InitScroll is passed as the callback, so the scroll is built only after the textures for
        // itemName are in textureDir.
        StartCoroutine(LoadRes.instance.LocalPng(itemName, InitScroll));
        Application.targetFrameRate = 40;
        yield return 1;
    }

    /// <summary>
    /// 加载滚轴
    /// </summary>
    public void InitScroll()
    {
        if (insScroll != null)
        {
            FileSelected.DestoryCells();
            Destroy(insScroll);
        }
        Resources.UnloadUnusedAssets();

        // tmpF is the aspect ratio relative to 16:9. A 2340x1080 screen gives 2.1667 / 1.7778 ≈
        // 1.22, so the item width grows from 550 to about 670.
        float tmpF = ((float)Screen.width / Screen.height) / 1.7777778f;
        insScroll = GameObject.Instantiate(scroll, bg.transform);
        // The width is 1080 times width/height, so at a height of 1080 the scroll matches the
        // screen shape; a 2340x1080 screen gives 2340.
        insScroll.GetComponent<RectTransform>().sizeDelta = new Vector2(1080f / ((float)Screen.height / Screen.width), 1080f);
        insScroll.GetComponent<SimpleScrollSnap>().size = new Vector2(tmpF * 550f, 500f);

        insScroll.GetComponent<SimpleScrollSnap>().itemName = itemName;
        // Registers the new scroll with ChangeScene under this slot's number.
        changeScene.uis[myNumber] = insScroll;
        IniteNowUI();
    }
    /// <summary>
    /// Rebuilds the scroll the same way as InitScroll but skips IniteNowUI, so hiding slot 1 and
    /// sending the start-up notice are not repeated.
    /// </summary>
    public void NewScroll()
    {
        if (insScroll != null)
        {
            FileSelected.DestoryCells();
            Destroy(insScroll);
        }
        Resources.UnloadUnusedAssets();

        float tmpF = ((float)Screen.width / Screen.height) / 1.7777778f;
        insScroll = GameObject.Instantiate(scroll, bg.transform);
        insScroll.GetComponent<RectTransform>().sizeDelta = new Vector2(1080f / ((float)Screen.height / Screen.width), 1080f);
        insScroll.GetComponent<SimpleScrollSnap>().size = new Vector2(tmpF * 550f, 500f);

        insScroll.GetComponent<SimpleScrollSnap>().itemName = itemName;
        changeScene.uis[myNumber] = insScroll;
    }
    /// <summary>
    /// 初始化当前版本的简易UI
    /// </summary>
    public void IniteNowUI()
    {
        // Any slot other than 0 hides its scroll and makes slot 0 current again, so slot 0's
        // scroll is the one shown.
        if (myNumber != 0)
        {
            insScroll.SetActive(false);
            NowIns = 0;
        }

        //加载功能最后加载的脚本，加载结束后检查是否需要调用功能
        if (myNumber == instances.Length - 1)
        {
            Unity_Player.instance.InputToPlayer("appUnityInitAfter", "");
        }
        ChangeScene.instance.SetEnd();
    }

    public void EnterPaint()
    {
        mark.gameObject.SetActive(true);
        mark.DOColor(Color.white, 1f);
        mark.DOColor(new Color(1, 1, 1, 0), 1f).SetDelay(1f);
        // The mark fades to white over one second and back out over the next. The coroutine
        // switches bg and drops the scroll at the one-second point, while the mark covers the
        // screen.
        StartCoroutine(SetScrollActivty(false));
    }
    IEnumerator SetScrollActivty(bool isAcrivity)
    {
        yield return new WaitForSeconds(1f);
        bg.SetActive(isAcrivity);
        if (insScroll != null && !isAcrivity)
        {
            FileSelected.DestoryCells();
            Destroy(insScroll);
            Resources.UnloadUnusedAssets();
        }
        yield return new WaitForSeconds(1f);
        mark.gameObject.SetActive(false);
    }
    /// <summary>
    /// 创建模型
    /// </summary>
    /// <param name="modelName"></param>
    public void MakrPaint(string modelName)
    {
        // The UI camera depth drops to 5 while painting and LeavePaint sets it back to 10, which
        // changes its draw order relative to other cameras.
        uiCamera.depth = 5f;
        MusicMgr.instance.PlayEffect(MusicMgr.AudioClipType.ChooseModel);
        insPaint = GameObject.Instantiate((GameObject)Resources.Load("Painting"),
               GameObject.Find("Paint").transform);
        // The painting opens with isState true only when slot 0 is current.
        insPaint.transform.Find("OldPainting").GetComponent<UiMgr>().isState =
            NowIns == 0;
        var spriteMake = insPaint.transform.Find("OldPainting").GetComponent<SpriteMake>();
        spriteMake.modleName = modelName;

        spriteMake.gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
    }
    /// <summary>
    /// 重置时调用
    /// </summary>
    public void ResetScroll()
    {
        mark.gameObject.SetActive(true);
        mark.color = Color.white;
        mark.DOColor(new Color(1, 1, 1, 0), 1f).SetDelay(1f);
        StartCoroutine(SetScrollActivty(true));
        FileSelected.DestoryCells();
        Destroy(insScroll);
        NewScroll();
        Resources.UnloadUnusedAssets();
        GC.Collect();
        ChangeScene.instance.SetEnd();
        Unity_Player.instance.reChick();
    }
    public void LeavePaint()
    {
        uiCamera.depth = 10f;
        mark.gameObject.SetActive(true);
        mark.color = Color.white;
        mark.DOColor(new Color(1, 1, 1, 0), 1f).SetDelay(1f);
        StartCoroutine(SetScrollActivty(true));
        Destroy(insPaint);
        NewScroll();
        Resources.UnloadUnusedAssets();
        GC.Collect();
        ChangeScene.instance.SetEnd();
        Unity_Player.instance.reChick();
    }
    void Update()
    {
    }
    void OnGUI()
    {
    }
   
}

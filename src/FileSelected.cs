/*
 * Builds one selectable cell for each character in a horizontally scrolling picker. InitAnimation
 * loads a DragonBones UI armature under the cell, gives its displays a fresh material with the
 * best texture it can find, and registers a lock overlay unless the name is in freeName. The
 * static cells table, keyed by animation name, lets the static Unlock, Tolock and AllResetTexture
 * methods reach every registered cell. Each frame Update bends the cells onto an arc and enlarges
 * the one nearest the screen centre. A short tap on the selected cell either plays the lock
 * animation or opens painting for that character.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DragonBones;
using UnityEngine.Networking;

public class FileSelected : MonoBehaviour,IPointerDownHandler, IPointerUpHandler
{
    protected string ArmatureName = "ArmatureUI";
    protected int dragDistance = 5;
    UnityArmatureComponent armatureComp;
    RectTransform rectTransform;
    Toggle toggle;
    float startTouchPos;

    string animationName;
    protected string uiArmature = "am_UI";
    /// <summary>
    /// Animation names listed here get no lock overlay and are never added to cells, so the static
    /// lock methods cannot reach them.
    /// </summary>
    protected string[] freeName = new string[] { "HDMouse", "HDLong", "HDLion" };

    GameObject myLock;
    public int myNumber;

    static GameObject lockSprite;
    public static Dictionary<string, FileSelected> cells;
    /// <summary>
    /// Per-name texture caches shared by all cells: materialDic holds "_tex_O" textures and
    /// materialDic2 holds the "_tex" fallbacks.
    /// </summary>
    public static Dictionary<string, Texture2D> materialDic, materialDic2;
    private UnityUGUIDisplay[] uGUIDisplays;
    Vector3 oldScale;
    private void Awake()
    {
        // Both caches are created lazily by whichever instance wakes first and are then shared by
        // every later cell.
        if (materialDic == null)
            materialDic = new Dictionary<string, Texture2D>();
        if (materialDic2 == null)
            materialDic2 = new Dictionary<string, Texture2D>();
        toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(OnToggleChange);
    }


    public static void Unlock()
    {
        foreach (string name in cells.Keys)
        {
            LockCell(name, false);
        }
    }
    public static void Unlock(string name)
    {
        foreach (string item in cells.Keys)
        {
            if (item == name)
            {
                LockCell(item, false);
            }
        }
    }
    public static void TestLock()
    {
        foreach (string name in cells.Keys)
        {
            Debug.Log("cells: " + cells[name].gameObject.name);
        }
    }

    public static void DestoryCells()
    {
        if (cells!=null)
        {
            cells.Clear();
        }
    }
    public static void Tolock()
    {
        foreach (string name in cells.Keys)
        {
            LockCell(name, true);
        }
    }

    public static void OnDestory()
    {
        cells.Clear();
    }
    /// <summary>
    /// Names not in cells are ignored, so free characters are unaffected.
    /// </summary>
    static void LockCell(string name, bool islock)
    {
        if (cells.ContainsKey(name))
        {
            cells[name].myLock.SetActive(islock);
        }
    }
    void MakeLock(Transform tran)
    {

        for (int i = 0; i < freeName.Length; i++)
        {
            if (freeName[i] == animationName)
            {
                return;
            }
        }
        // After this block the table exists; a later cell with the same name replaces the earlier
        // entry rather than throwing.
        if (cells==null)
        {
            cells = new Dictionary<string, FileSelected>();
            Debug.LogError("-------------------------------------------------");
            cells.Add(animationName, this);
        }
        
        if (cells.ContainsKey(animationName))
        {
            cells[animationName] = this;
        }
        else
        {
            cells.Add(animationName, this);
        }
        // The lock prefab is loaded once and shared, but each locked cell instantiates its own
        // copy under the armature.
        if (lockSprite == null)
        {
            lockSprite = Resources.Load("lockUI") as GameObject;
        }
        myLock = GameObject.Instantiate(lockSprite, tran);
    }
    public void InitAnimation(string name)
    {
        animationName = name;
        // Expects the resource layout "<name>/ArmatureUI", "<name>/<name>_tex_UI_Mat" and
        // "<name>/<name>_tex_O" or "<name>/<name>_tex".
        GameObject obj = Instantiate<GameObject>(Resources.Load(name + "/" + ArmatureName) as GameObject, transform);
        // The scale is captured before it is overwritten below, because Update sizes the cell as a
        // multiple of this original scale.
        oldScale = obj.transform.localScale;
        armatureComp = obj.GetComponent<UnityArmatureComponent>();
        armatureComp.AddDBEventListener("loopComplete", PlayComplete);
        // Playing once and stopping at once leaves the armature posed on the UI animation without
        // running it; OnToggleChange starts it properly.
        armatureComp.animation.Play(uiArmature, 1);
        armatureComp.animation.Stop(null);
        obj.transform.localPosition = new Vector3(0, -250, 0);
        obj.transform.localScale = Vector3.one * 50f;
       
        // UGUI draws earlier siblings first, so moving "bg" to the front makes it render behind
        // the other parts.
        obj.transform.Find("bg").SetAsFirstSibling();
        uGUIDisplays = armatureComp.GetComponentsInChildren<UnityUGUIDisplay>();
        rectTransform = armatureComp.GetComponent<RectTransform>();


        MakeLock(rectTransform);
        // A copy of the material is made so that setting its texture does not change the shared
        // asset.
        Material material = GameObject.Instantiate(Resources.Load(name + "/" + name + "_tex_UI_Mat") as Material);
        material.name = "new Material";
        // Texture priority: a texture already held by LoadRes, then the "_tex_O" texture, then
        // "_tex" if loading or instantiating the first one throws.
        if (LoadRes.instance.textureDir.ContainsKey(name))
        {
            Debug.Log("ContainsKey: " + name);
            material.SetTexture("_MainTex", LoadRes.instance.textureDir[name]);
        }
        else
        {
            try
            {
                if (!materialDic.ContainsKey(name))
                {
                    materialDic.Add(name, Instantiate(Resources.Load<Texture2D>(name + "/" + name + "_tex_O")));
                }

                material.SetTexture("_MainTex", materialDic[name]);
            }
            catch
            {
                if (!materialDic2.ContainsKey(name))
                {
                    materialDic2.Add(name, Instantiate(Resources.Load<Texture2D>(name + "/" + name + "_tex")));
                }

                material.SetTexture("_MainTex", materialDic2[name]);
            }
        }
       
        for (int i = 0; i < uGUIDisplays.Length; i++)
        {
            uGUIDisplays[i].material = material;
        }
    }
    public static void AllResetTexture()
    {
        foreach (var item in cells)
        {
            item.Value.ResetTexture();
        }
    }


    public void DestroyTexture()
    {
        for (int i = 0; i < uGUIDisplays.Length; i++)
        {
            Material material = uGUIDisplays[i].material;
            uGUIDisplays[i].material = null;
            Destroy(material);
        }
    }
    /// <summary>
    /// Repeats the material setup from InitAnimation, but builds the resource paths from the
    /// GameObject's name, so that name must match the animation folder.
    /// </summary>
    public void ResetTexture()
    {
        Material material = Instantiate(Resources.Load(gameObject.name + "/" + gameObject.name + "_tex_UI_Mat") as Material);
        material.name = "new Material";
        if (LoadRes.instance.textureDir.ContainsKey(gameObject.name))
        {
            material.SetTexture("_MainTex", LoadRes.instance.textureDir[gameObject.name]);
        }
        else
        {
            try
            {
                if (!materialDic.ContainsKey(gameObject.name))
                {
                    materialDic.Add(gameObject.name, Instantiate(Resources.Load<Texture2D>(gameObject.name + "/" + gameObject.name + "_tex_O")));
                }

                material.SetTexture("_MainTex", materialDic[gameObject.name]);
            }
            catch
            {
                if (!materialDic2.ContainsKey(gameObject.name))
                {
                    materialDic2.Add(gameObject.name, Instantiate(Resources.Load<Texture2D>(gameObject.name + "/" + gameObject.name + "_tex")));
                }
                material.SetTexture("_MainTex", materialDic2[gameObject.name]);
            }
        }

        for (int i = 0; i < uGUIDisplays.Length; i++)
        {
            uGUIDisplays[i].material = material;
        }
    }
    #region OnPointerDown
    public void OnPointerDown(PointerEventData eventData)
    {
        startTouchPos = eventData.position.x;
    }
    #endregion

    #region OnPointerUp
    public void OnPointerUp(PointerEventData eventData)
    {
        // Only counts as a tap if the pointer moved less than dragDistance pixels sideways, so a
        // scroll that ends on a cell does not open it.
        if (Mathf.Abs(eventData.position.x - startTouchPos) < dragDistance && toggle.isOn)
        {
            // Reports 1 for any cell that has a lock overlay, even an inactive one, and 0 for free
            // characters.
            Unity_Player.instance.SendLockState(animationName, myLock == null ? 0 : 1);
            if (myLock != null)
            {
                if (myLock.activeSelf)
                {
                    InLock();
                }
                else
                {
                    InitPaiting(animationName);
                }
            }
            else
            {
                InitPaiting(animationName);
            }
        }
    }

    /// <summary>
    /// The lock grows to double size while moving to y 0, then shrinks back and drops to -4 after
    /// 0.5s. Meanwhile it rocks between -30 and 30 degrees, then settles at 0 and calls
    /// SendiOSLock.
    /// </summary>
    private void InLock()
    {
        myLock.transform.DOScale(Vector3.one * 2, 0.5f);
        myLock.transform.DOLocalMoveY(0, 0.5f);
        myLock.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.5f);
        myLock.transform.DOLocalMoveY(-4, 0.5f).SetDelay(0.5f);
        myLock.transform.DOLocalRotate(new Vector3(0, 0, -30), 0.1f);
        myLock.transform.DOLocalRotate(new Vector3(0, 0, 30), 0.1f).SetLoops(4, LoopType.Yoyo).SetDelay(0.1f);
        myLock.transform.DOLocalRotate(Vector3.zero, 0.1f).SetDelay(0.5f).OnComplete(SendiOSLock);
    }

    void SendiOSLock()
    {

    }
    #endregion
    void Update()
    {
        // Alpha 0.01 keeps the toggle's image nearly invisible.
        toggle.image.color = new Color(1, 1, 1, 0.01f);
        Vector2 screenPos = Camera.main.WorldToScreenPoint(transform.position);
        int width = Screen.width / 2;

        if (screenPos.x > 0 && screenPos.x < Screen.width)
        {
            // Places the cell on a circle whose radius is half the screen width, shifted down by
            // 810 reference pixels. On a 1920-wide screen the centre cell gets y = 960 - 810 =
            // 150, and a cell at x 480 gets about 831 - 810 = 21.
            float y = Mathf.Pow(width * width - (screenPos.x - width) * (screenPos.x - width), 0.5f) - 810 * (Screen.width / 1920f);
            Vector2 endPos = new Vector2(rectTransform.localPosition.x, y);
            rectTransform.localPosition = endPos;
            // Scale runs from 80 times the original at the screen centre down toward 55 at the
            // edges; for example, x 480 on a 1920 screen gives 0.5 * 25 + 55 = 67.5.
            rectTransform.localScale = oldScale * ((1 - Mathf.Abs(screenPos.x - width) / width) * 25f + 55f);
        }
        else
        {
            // Off-screen cells are parked far below the view at a fixed medium scale.
            rectTransform.localPosition = new Vector2(rectTransform.localPosition.x, -1000);
            rectTransform.localScale = oldScale * 35f;

        }
    }

    void OnToggleChange(bool isOn)
    {
        // Selecting a cell plays the UI animation once; PlayComplete keeps replaying it for as
        // long as the toggle stays on.
        if (isOn)
        {
            armatureComp.animation.Play(uiArmature, 1);
            MusicMgr.instance.LoadMusic(animationName,  - 2);
            ChooseType.instances[ModleMaker.NowIns].SetBotton(myNumber);
        }
    }

    private void PlayComplete(string type, EventObject eventObject)
    {
        if (toggle.isOn)
        {
            armatureComp.animation.Play(uiArmature, 1);
        }
    }
    private void InitPaiting(string modleName)
    {
        MusicMgr.instance.LoadMusic(animationName,  -2);
        ModleMaker.instance.MakrPaint(modleName);
        ModleMaker.instance.EnterPaint();
    }
}

/*
 * Slides UI panels on and off the screen edges with DOTween and toggles related objects, exposed
 * as a singleton for other scripts. Awake works out the canvas width in reference units. Every
 * horizontal position is an offset from plus or minus half that width, so panels line up with the
 * screen edges on any aspect ratio. Start parks the panels in their resting places and disables
 * both step buttons. When isState is set, template art is loaded, the share panel is used and the
 * animation panel stays hidden. Update keeps the shouzhi object over the PointPath object in
 * screen space.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiMgr : MonoBehaviour
{
    public Image mark;

    public Transform colorView;
    public Transform activityButton;
    public Transform leave1;
    public Transform leave2;
    public Transform step;
    public Transform animation;

    public Transform history;
    public Transform hisCome;
    public Transform hisLeave;

    public Transform share;
    public GameObject bg;

    public GameObject newBg;
    public GameObject plan;
    public GameObject animationPlan;
    public GameObject activityObj;

    public GameObject shouzhi;

    public CanvasScaler canvas;

    public Camera paintMainCamera;

    public static UiMgr instance;
    private int nowWidth;

    public bool isState;

    private void Awake()
    {
        instance = this;
        // The canvas height is fixed at the reference height, so the width scales with the
        // screen's aspect ratio. For example, a 2340x1080 screen with a reference height of 720
        // gives 2340 × 720 / 1080 = 1560.
        nowWidth = (int)(Screen.width * (canvas.referenceResolution.y / Screen.height));
        Debug.LogWarning("nowWidth: " + nowWidth);
        // Expects a child named "Main Camera" under this object's grandparent.
        paintMainCamera = transform.parent.parent.Find("Main Camera").GetComponent<Camera>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Placing the column 133 units past the right half-width leaves it just off-screen.
        // SetColorView slides it back to nowWidth/2 to show it.
        colorView.localPosition= new Vector3(nowWidth / 2 + 133, colorView.localPosition.y, colorView.localPosition.z);
        activityButton.localPosition= new Vector3(activityButton.localPosition.x, canvas.referenceResolution.y / 2 + 40, activityButton.localPosition.z);

        leave1.localPosition= new Vector3(-nowWidth / 2 + 100, leave1.localPosition.y, leave1.localPosition.z);
        leave2.localPosition = new Vector3(-nowWidth / 2 + 100, leave2.localPosition.y, leave2.localPosition.z);
        // The step panel starts 150 units beyond the left edge, and SetStep moves it between this
        // spot and 200 units inside the edge.
        step.localPosition = new Vector3(-nowWidth / 2 - 150, step.localPosition.y, step.localPosition.z);

        SetStepBackEnable(false);
        SetStepNextEnable(false);

        IniteHistory();
    }

    public void SetColorView(bool display)
    {
        if (display)
        {
            // The staggered swatch intro starts only once the column has finished arriving.
            colorView.DOLocalMoveX(nowWidth / 2, 0.8f).OnComplete(SetAllChooseColorDisplay);
        }
        else
        {
            colorView.DOLocalMoveX(nowWidth / 2 + 133, 0.8f);
            SetAllChooseColorHide();
        }
    }

    public void SetActivityButton(bool display)
    {
        if (display)
        {
            activityButton.DOLocalMoveY(0f, 1);
        }
        else
        {
            activityObj.SetActive(false);
            activityButton.DOLocalMoveY(canvas.referenceResolution.y, 1);
            bg.SetActive(true);
            animationPlan.SetActive(true);
            plan.GetComponent<Image>().enabled = false;
            plan.SetActive(false);
            paintMainCamera.backgroundColor = Color.white;
        }
    }

    public void SetActivityButton(string strName, bool display)
    {
        if (display)
        {
            activityButton.DOLocalMoveY(0f, 1);
            if (isState)
            {
                shouzhi.transform.localScale = Vector3.one;

                // Loads the prefab at the Resources path strName/strName; for example, "Cat" loads
                // "Cat/Cat".
                newBg = Instantiate(Resources.Load(strName + "/" + strName) as GameObject);
                plan.GetComponent<Image>().enabled = true;
                animationPlan.SetActive(false);

                if (newBg != null)
                {
                    bg.SetActive(false);

                    // Places Painting and playHistory 200 units inside the right edge, a quarter
                    // of the reference height above and below centre.
                    activityButton.transform.Find("Painting").localPosition = new Vector3(nowWidth / 2 - 200, canvas.referenceResolution.y / 4, 0);
                    activityButton.transform.Find("playHistory").localPosition = new Vector3(nowWidth / 2 - 200, -canvas.referenceResolution.y / 4, 0);
                    activityButton.transform.Find("playAnimation").gameObject.SetActive(false);

                    paintMainCamera.backgroundColor = Color.black;
                }
                else
                {
                    Debug.LogError("newBg == null");
                }
            }
            else
            {
                activityButton.transform.Find("playHistory").gameObject.SetActive(false);
            }
        }
        else
        {
            activityButton.DOLocalMoveY(canvas.referenceResolution.y / 2 + 138, 1);
        }
    }

    /// <summary>
    /// The parameter hides the component's own transform, so each child is compared against the
    /// swatch that was passed in. The chosen swatch sticks out 80 units to the left and all others
    /// return to 0. DOPause first stops any intro moves still running, so they cannot overwrite the
    /// new positions.
    /// </summary>
    public void SetChooseColor(RectTransform transform)
    {
        MusicMgr.instance.PlayEffect(MusicMgr.AudioClipType.ChooseColor);
        foreach (Transform child in colorView)
        {
            child.DOPause();
            if (child.GetComponent<RectTransform>() != transform)
            {
                child.DOLocalMoveX(0, 0.2f);
            }
            else
            {
                child.DOLocalMoveX(-80, 0.2f);
            }
        }
    }

    /// <summary>
    /// Plays the choose-colour sound n times, time seconds apart, to match the staggered swatch
    /// wave.
    /// </summary>
    IEnumerator ChooseColorVolme(int n, float time)
    {
        while (n > 0)
        {
            MusicMgr.instance.PlayEffect(MusicMgr.AudioClipType.ChooseColor);
            yield return new WaitForSeconds(time);
            n--;
        }
    }

    public void SetAnimationButton(bool display, string pngName)
    {
        if (display)
        {
            if (LoadRes.instance.textureDir != null)
            {
                // The history panel peeks in at +80 only when a texture is stored under pngName;
                // otherwise it stays out at +170.
                if (LoadRes.instance.textureDir.ContainsKey(pngName))
                {
                    history.DOLocalMoveX(nowWidth / 2 + 80, 1);
                }
                else
                {
                    history.DOLocalMoveX(nowWidth / 2 + 170, 1);
                }
            }

            if(!isState) animation.DOLocalMoveY(-canvas.referenceResolution.y / 2 + 140, 1);

            if (isState) SetShare(true);
        }
        else
        {
            history.DOLocalMoveX(nowWidth / 2 + 170, 1);
            animation.DOLocalMoveY(-canvas.referenceResolution.y / 2 - 61, 1);
        }
    }

    public void IniteHistory()
    {
        history.DOLocalMoveX(nowWidth / 2 + 170, 0.3f);
        history.GetComponent<PngChange>().enabled = false;
        hisCome.gameObject.SetActive(true);
    }

    public void SetShare(bool display)
    {
        // The x position is reset on every call, even when isState is false and the method returns
        // without any vertical move.
        share.localPosition = new Vector2(nowWidth / 2 - 400, share.localPosition.y);

        if (!isState) return;

        if (display)
        {
            share.DOLocalMoveY(canvas.referenceResolution.y / 2 - 70, 1);
        }
        else
        {
            share.DOLocalMoveY(0, 1);
        }
    }

    public void SetHistory()
    {
        // PngChange's enabled flag doubles as the open state: while it is enabled, the panel is
        // slid in at -165 and hisLeave is shown.
        if (history.GetComponent<PngChange>().enabled)
        {
            history.DOLocalMoveX(nowWidth / 2 + 80, 0.3f);
            history.GetComponent<PngChange>().enabled = false;
            hisCome.gameObject.SetActive(true);
            hisLeave.gameObject.SetActive(false);
        }
        else
        {
            history.DOLocalMoveX(nowWidth / 2 - 165, 0.3f);
            history.GetComponent<PngChange>().enabled = true;
            hisCome.gameObject.SetActive(false);
            hisLeave.gameObject.SetActive(true);
        }
    }

    public void SetAllChooseColorHide()
    {
        foreach (Transform c in colorView)
        {
            c.DOLocalMoveX(0, 0.1f);
        }
    }

    public void SetAllChooseColorDisplay()
    {
        int nums = 0;
        foreach (Transform c in colorView)
        {
            nums++;
            // Swatch k (counting from 1) moves out at 0.1(k-1) seconds and back at 0.1k seconds,
            // giving a wave down the column. The first swatch then moves out again at 0.1 ×
            // childCount seconds, so it ends up shown as selected. With 3 swatches, the first goes
            // out at 0, back at 0.1 and out again at 0.3.
            c.DOLocalMoveX(-80, 0.1f).SetDelay(0.1f * (nums - 1));
            c.DOLocalMoveX(0, 0.1f).SetDelay(0.1f * nums);
            if(nums == 1) c.DOLocalMoveX(-80, 0.1f).SetDelay(0.1f * colorView.childCount);
        }
        // nums equals the child count here, so one sound plays per swatch.
        StartCoroutine(ChooseColorVolme(nums, 0.1f));
    }

    public void SetStep(bool display)
    {
        if (display)
        {
            step.DOLocalMoveX(-nowWidth / 2 + 200, 1);
        }
        else
        {
            step.DOLocalMoveX(-nowWidth / 2 - 150, 1);
        }
    }

    public void SetStepNextEnable(bool isEnable)
    {
        step.transform.Find("Next").GetComponent<Button>().interactable = isEnable;
        if (isEnable)
        {
            // Pulses Next up to 1.8x and back over 0.7 seconds in total whenever it becomes
            // usable.
            step.transform.Find("Next").DOScale(Vector3.one * 1.8f, 0.2f);
            step.transform.Find("Next").DOScale(Vector3.one, 0.5f).SetDelay(0.2f);
        }
    }

    public void SetStepBackEnable(bool isEnable)
    {
        step.transform.Find("Back").GetComponent<Button>().interactable = isEnable;
    }

    public void Setleave(bool display)
    {
        if (display)
        {
            leave1.DOLocalMoveX(-nowWidth / 2 + 100, 1);
            leave2.DOLocalMoveX(-nowWidth / 2 + 100, 1);
        }
        else
        {
            leave1.DOLocalMoveX(-nowWidth / 2 - 50, 1);
            leave2.DOLocalMoveX(-nowWidth / 2 - 50, 1);
        }
    }

    public void SwitchOver()
    {
        mark.gameObject.SetActive(true);
        // Fades the mask to opaque over 1 second, then back to transparent after a 1-second delay,
        // and deactivates it once it is clear.
        mark.DOColor(new Color(1, 1, 1, 1), 1);
        mark.DOColor(new Color(1, 1, 1, 0), 1).SetDelay(1).OnComplete(DisplayMark);
    }

    private void DisplayMark()
    {
        mark.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if(PointPath.instance != null)
        {
            // Converts the path object's world position through paintMainCamera; this is skipped
            // while no PointPath exists.
            shouzhi.transform.position = paintMainCamera.WorldToScreenPoint(PointPath.instance.transform.position);
        }
    }
}

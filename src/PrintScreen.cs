/*
 * Drives on-screen effects and captures screen regions. PrintUI slides a pair of images picked by
 * ModleMaker.NowIns in from the screen edges and back out again. PrintObj grabs a centred region
 * of the screen at the end of the frame into a Texture2D and hands it to Unity_Player.SendTexture.
 * Layout values are worked out in a 1080-pixel-tall reference space.
 */
#pragma warning disable CS0618
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.Experimental.Rendering;

public class PrintScreen : MonoBehaviour {

    public Camera myCamera;
    Texture2D texture;
    public SpriteRenderer spriteLeft, spriteRight;
    public GameObject biPos;
    public Transform xian, xian2, change1, change2;

    public Image imageLeft, imageRight;
    public Sprite[] sprs_left, sprs_right;
    public static PrintScreen instance;
    Rect tmpSize;
    private void Awake()
    {
        instance = this;
    }
    void Start()
    {
        // Screen width in reference units at a height of 1080; a 1920x1080 screen gives 1920, so
        // both buttons sit at x 835.
        float w = Screen.width * 1.0f / Screen.height * 1080;
        Debug.LogError("w: " + w);
        change2.localPosition = new Vector3(w / 2 - 125, 440);
        change1.localPosition = new Vector3(w / 2 - 125, 260);
    }

    public void PrintUI()
    {
        imageLeft.sprite = sprs_left[ModleMaker.NowIns];
        imageRight.sprite = sprs_right[ModleMaker.NowIns];

        // Each image starts just past the screen edge, with its centre half its own width beyond
        // the border. It bounces in until the two images meet at the centre, and after a 1.5s
        // delay measured from this call it slides back out.
        imageLeft.transform.localPosition = new Vector3(-(Screen.width * 1.0f / Screen.height * 1080 + imageLeft.rectTransform.sizeDelta.x) / 2, 0, 0);
        imageRight.transform.localPosition = new Vector3((Screen.width * 1.0f / Screen.height * 1080 + imageRight.rectTransform.sizeDelta.x) / 2, 0, 0);


        imageLeft.transform.DOLocalMoveX(-imageLeft.rectTransform.sizeDelta.x / 2, 1).SetEase(Ease.OutBounce);
        imageRight.transform.DOLocalMoveX(imageRight.rectTransform.sizeDelta.x / 2, 1).SetEase(Ease.OutBounce);

        imageLeft.transform.DOLocalMoveX(-(Screen.width * 1.0f / Screen.height * 1080 + imageLeft.rectTransform.sizeDelta.x) / 2, 1).SetDelay(1.5f);
        imageRight.transform.DOLocalMoveX((Screen.width * 1.0f / Screen.height * 1080 + imageRight.rectTransform.sizeDelta.x) / 2, 1).SetDelay(1.5f);
    }
    /// <summary>
    /// texSize is in 1080-reference units. On a 2160-tall screen the scale is 2, so 500x400 becomes
    /// a 1000x800 rect centred on the screen.
    /// </summary>
    public void PrintObj(Vector2 texSize)
    {
        System.Action Changetexture = () =>
        {
            Unity_Player.instance.SendTexture(texture);
        };
        float scale = Screen.height / 1080f;
        StartCoroutine(RenederToTexture(new Rect((Screen.width - texSize.x * scale) / 2, (Screen.height - texSize.y * scale) / 2, texSize.x * scale, texSize.y * scale), Changetexture));
    }
    IEnumerator RenederToTexture(Rect mRect, System.Action action)
    {
        // ReadPixels reads the current render target, so it waits until the frame has finished
        // rendering.
        yield return new WaitForEndOfFrame();
        texture = new Texture2D((int)mRect.width, (int)mRect.height);
        Debug.LogError(mRect);
        texture.ReadPixels(mRect, 0, 0);
        texture.Apply();
        action();
    }

    /// <summary>
    /// Points myCamera at a new screen-sized RenderTexture, makes it active, and copies its full
    /// area into nowTexture.
    /// </summary>
    void RenederToTexture(out Texture2D nowTexture)
    {
        Rect mRect = new Rect(0, 0, Screen.width, Screen.height);

        RenderTexture readTexture = new RenderTexture((int)mRect.width, (int)mRect.height, 16, GraphicsFormat.B8G8R8A8_UNorm);

        myCamera.targetTexture = readTexture;
        nowTexture = new Texture2D((int)mRect.width, (int)mRect.height);
        RenderTexture.active = readTexture;
        nowTexture.ReadPixels(mRect, 0, 0);
        nowTexture.Apply();
    }

    private void ChangeScene()
    {
        float w = Screen.width * 1.0f / 1920;
        float h = Screen.height * 1.0f / 1080;
        // The parent is stretched to the screen's ratio against 1920x1080, and dividing the
        // child's scale by the same factors keeps spriteLeft at its original visible size.
        spriteLeft.transform.parent.localScale = new Vector2(spriteLeft.transform.parent.localScale.x * w, spriteLeft.transform.parent.localScale.y * h);
        biPos.transform.localScale = new Vector2(w, h);
        spriteLeft.transform.localScale = new Vector2(spriteLeft.transform.localScale.x / w, spriteLeft.transform.localScale.y / h);

        spriteLeft.transform.parent.localPosition = new Vector3(0, 0, -11.37f);
        spriteRight.transform.parent.localPosition = new Vector3(0, 0, -11.37f);
        spriteLeft.transform.parent.DOLocalMoveX(-11f, 1).SetDelay(1.7f);
        spriteRight.transform.parent.DOLocalMoveX(11.5f, 1).SetDelay(1.7f);

        xian.localPosition = new Vector3(0, 10.13f, 0);
        xian2.localPosition = new Vector3(0, -0.08083755f, 0);
        xian2.localScale = new Vector3(0.01711157f, 0.007408104f, 1f);
        StartCoroutine(ReSetPrint());
    }

    /// <summary>
    /// After 0.7s both lines sweep down to y 0 over 0.8s. The first line then returns to its start
    /// and the second is hidden by a zero scale. One second later both sprites are cleared.
    /// </summary>
    IEnumerator ReSetPrint()
    {
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForSeconds(0.2f);
        xian.DOLocalMoveY(0, 0.8f).SetEase(Ease.Linear);
        xian2.DOLocalMoveY(0, 0.8f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.8f);
        xian.localPosition = new Vector3(0, 10.13f, 0);
        xian2.localScale = Vector3.zero;
        yield return new WaitForSeconds(1f);

        spriteLeft.sprite = null;
        spriteRight.sprite = null;
    }

    void Update()
    {
    }
    private void OnGUI()
    {
    }
}

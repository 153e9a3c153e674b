/*
 * Paints brush stamps into a RenderTexture shown on _paintCanvas by blitting it onto itself
 * through a brush material. UpdateBrushMaterial builds that material from the brush texture, the
 * limit texture tex, offset, colour and size. DragUpdate, called while the left button is held,
 * accepts a point only after the mouse has moved far enough, reports it to a TouchPosAnalyze grid
 * to mark or erase cells, fills gaps through LerpPaint and, when multicolor is on, cycles the hue;
 * DragEnd ends the stroke. SetInit allocates and clears the render texture, InitData resets the
 * brush and clears it again, and the Renedero methods read it back into new textures.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

// 绘制贴图的类
public class TextureView : MonoBehaviour
{
    // 用于绘制的Texture2D
    [HideInInspector]
    public Texture2D tex;
    // 用于通知绘制，相对于image座上角的偏移量（单位像素）
    [HideInInspector]
    public Vector2 offset;

    // 绘制的材质
    [SerializeField]
    private Shader _paintBrushShader;
    /// <summary>
    /// Created in Start through UpdateBrushMaterial; the Set* methods write into it, so they need
    /// Start to have run.
    /// </summary>
    private Material _paintBrushMat;
    // 橡皮擦的材质
    [SerializeField]
    private Shader _clearBrushShader;
    /// <summary>
    /// Recreated before each clear; a blit with it and no source is what wipes the canvas.
    /// </summary>
    private Material _clearBrushMat;

    [SerializeField]
    private RawImage _defaultBrushRawImage;
    // 笔刷贴图
    [SerializeField]
    private Texture _defaultBrushTex;
    // 绘制的尺寸
    private float _brushSize = 25;


    // 显示的绘图RT
    public RenderTexture _renderTex;

    /// <summary>
    /// DragUpdate and DragEnd do nothing while this is false.
    /// </summary>
    [HideInInspector]
    public bool canPaint = false;
    public RawImage _paintCanvas;
    [SerializeField]
    private Color _defaultColor;

    private Text _brushSizeText;

    /// <summary>
    /// Stored divided by SpriteMake.SetSize in InitData but as the raw screen size in SetInit;
    /// Paint multiplies by SetSize again for its bounds and uv.
    /// </summary>
    private int _screenWidth;
    private int _screenHeight;

    // 两次绘制之间的间距
    private float _brushLerpSize;
    // 记录上一个绘制点，如果两个绘制点距离较大，则lerp，实现流畅的绘制
    private Vector2 _lastPoint;


    /////
    private Vector2 _OldPoint;
    /// <summary>
    /// Must be assigned before painting; DragUpdate calls it for every accepted point.
    /// </summary>
    [HideInInspector]
    public TouchPosAnalyze touchPos;

    public Camera renderCamera;
    /// <summary>
    /// Set by SelectRemove: accepted points erase grid cells instead of marking them, and the brush
    /// paints white.
    /// </summary>
    bool removeTouch;

    /// <summary>
    /// When true, each accepted point recolours the brush from tmpColor, which ChangeColor moves
    /// round the hue circle.
    /// </summary>
    private bool multicolor = true;
    Color tmpColor = Color.red;

    private void Start()
    {
        UpdateBrushMaterial();
    }

    public void SetBrushSize(float size)
    {
        _brushSize = size;
        _paintBrushMat.SetFloat("_Size", _brushSize);
    }
    public void SetBrushTexture(Texture texture)
    {
        _defaultBrushTex = texture;
        _paintBrushMat.SetTexture("_BrushTex", _defaultBrushTex);
    }
    public void SetBrushColor(Color color)
    {
        _defaultColor = color;
        _paintBrushMat.SetColor("_Color", _defaultColor);
    }

    public void SelectColor(Image image)
    {
        // Picking a colour leaves eraser mode and turns multicolor off.
        removeTouch = false;
        SetBrushColor(image.color);
        SelectColor(false);
    }


    public void SelectColor(Transform button, Color color)
    {
        removeTouch = false;
        SetBrushColor(color);
        SelectColor(false);
    }
    public void SelectColor(bool tmpMulticolor)
    {
        multicolor = tmpMulticolor;
    }

    public void SelectBrush(RawImage rawImage)
    {
        SetBrushTexture(rawImage.texture);
    }

    public void BrushSizeChanged(Slider slider)
    {
        // Maps the slider's 1 to 100 onto sizes 300 down to 30, so a higher slider value gives a
        // smaller _Size; e.g. 50.5 gives 165.
        SetBrushSize(Remap(slider.value, 300, 30));

        if (_brushSizeText == null)
        {
            // Looked up once and cached for later changes.
            _brushSizeText = slider.transform.Find("Background/Text").GetComponent<Text>();
        }

        _brushSizeText.text = slider.value.ToString("f2");
    }

    public void SelectRemove()
    {
        removeTouch = true;
        SetBrushColor(Color.white);
        SelectColor(false);
    }

    public void DragUpdate()
    {
        if (_renderTex && _paintBrushMat && canPaint && Input.GetMouseButton(0))
        {
            // _OldPoint throttles the stroke: nothing happens until the mouse is more than
            // _brushLerpSize from the last accepted point.
            if (Vector2.Distance(_OldPoint, Input.mousePosition) > _brushLerpSize)
            {
                _OldPoint = Input.mousePosition;

                if (removeTouch)
                {
                    touchPos.RemovePosRect(Input.mousePosition);
                }
                else
                {
                    touchPos.ChickPosRect(Input.mousePosition);
                }

                LerpPaint(Input.mousePosition);

                if (multicolor)
                {
                    // Set after LerpPaint, so this colour applies to the next accepted point's
                    // stamps.
                    _paintBrushMat.SetColor("_Color", tmpColor);
                }
                // At Time.deltaTime * 4 per accepted frame, the six-unit hue cycle takes about 1.5
                // seconds of continuous dragging.
                ChangeColor(Time.deltaTime * 4);
                MusicMgr.instance.SetPaintVolume();
            }

        }
    }

    float nowValue = 0;

    /// <summary>
    /// Walks tmpColor round the hue circle in six one-unit phases of nowValue: red to magenta as
    /// blue rises, then to blue, cyan, green, yellow and back to red. The ranges share end points,
    /// so at an exact integer two phases both run; past 6, nowValue restarts from 0.
    /// </summary>
    void ChangeColor(float ChangeValue)
    {
        if (0 <= nowValue && nowValue <= 1)
        {
            tmpColor.r = 1;
            tmpColor.g = 0;
            tmpColor.b += ChangeValue;
        }
        if (1 <= nowValue && nowValue <= 2)
        {
            tmpColor.r -= ChangeValue;
            tmpColor.g = 0;
            tmpColor.b = 1;
        }
        if (2 <= nowValue && nowValue <= 3)
        {
            tmpColor.r = 0;
            tmpColor.g += ChangeValue;
            tmpColor.b = 1;
        }
        if (3 <= nowValue && nowValue <= 4)
        {
            tmpColor.r = 0;
            tmpColor.g = 1;
            tmpColor.b -= ChangeValue;
        }
        if (4 <= nowValue && nowValue <= 5)
        {
            tmpColor.r += ChangeValue;
            tmpColor.g = 1;
            tmpColor.b = 0;
        }
        if (5 <= nowValue && nowValue <= 6)
        {
            tmpColor.r = 1;
            tmpColor.g -= ChangeValue;
            tmpColor.b = 0;
        }

        if (nowValue > 6)
        {
            nowValue = 0;
        }
        nowValue += ChangeValue;



    }
    public void DragEnd()
    {

        if (Input.GetMouseButtonUp(0) && canPaint)
        {
            // Zero marks "no previous point", so the next stroke starts fresh instead of being
            // joined to this one by LerpPaint.
            _lastPoint = Vector2.zero;
            _OldPoint = Vector2.zero;
        }
    }

    public void InitData()
    {

        _brushSize = 30;
        // Spacing between stamps: mean brush-texture side over brush size; e.g. a 128 by 128
        // texture at size 30 gives about 4.27 pixels.
        _brushLerpSize = (_defaultBrushTex.width + _defaultBrushTex.height) / 2f / _brushSize;
        _lastPoint = Vector2.zero;
        Destroy(_clearBrushMat);
        _clearBrushMat = new Material(_clearBrushShader);
        _screenWidth = (int)(Screen.width / SpriteMake.SetSize.x);
        _screenHeight = (int)(Screen.height / SpriteMake.SetSize.y);
        _paintCanvas.texture = _renderTex;

        // With a null source the clear material alone is drawn over the whole render texture,
        // removing earlier strokes.
        Graphics.Blit(null, _renderTex, _clearBrushMat);
        _paintBrushMat.SetFloat("_Size", _brushSize);

        StartCoroutine(ClearRender());
    }

    public IEnumerator ClearRender()
    {
        Debug.LogWarning("ClearRender");
        // The camera is active for exactly one frame: yielding a plain value resumes the coroutine
        // on the next frame, when it is switched off again.
        renderCamera.gameObject.SetActive(true);

        yield return 1;

        renderCamera.gameObject.SetActive(false);

    }

    //初始化贴图
    public void SetInit()
    {
        Destroy(_clearBrushMat);
        _clearBrushMat = new Material(_clearBrushShader);
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;
        // A temporary render texture at full screen size; with _screenWidth and _screenHeight raw
        // here, Paint's bounds are the screen size times SetSize until InitData changes them.
        _renderTex = RenderTexture.GetTemporary(_screenWidth, _screenHeight, 0, RenderTextureFormat.Default);///只渲染当前绘画位置图片
        _paintCanvas.texture = _renderTex;

        Graphics.Blit(null, _renderTex, _clearBrushMat);//清除画布
    }

    //计算渲染，以防止画多种颜色
    public void ColorAnalyze()
    {
        // The render texture is read back through this temporary texture, which is destroyed as
        // soon as its pixels are copied.
        Texture2D mostLikelyTexture = new Texture2D(_renderTex.width, _renderTex.height);
        RenderTexture.active = _renderTex;
        mostLikelyTexture.ReadPixels(new Rect(0, 0, _renderTex.width, _renderTex.height), 0, 0);
        mostLikelyTexture.Apply();
        Color[] colors = mostLikelyTexture.GetPixels();
        Destroy(mostLikelyTexture);
        ushort[] redCounts = new ushort[256];
        ushort[] greenCounts = new ushort[256];
        ushort[] blueCounts = new ushort[256];
        ushort[] alphaCounts = new ushort[256];
        int bucket = 0;
        int count_R = 0;
        int count_B = 0;
        for (int i = 0; i < colors.Length; i++)
        {
            // Pixels are summed in 256 runs of consecutive pixels, one bucket per run, whatever the
            // texture's size.
            bucket = (int)((long)i * 256 / colors.Length);
            // The cast truncates, so a pixel adds 1 only when its channel is at least 0.9; each
            // bucket counts near-saturated pixels per channel.
            redCounts[bucket] += (ushort)((colors[i].r) + 0.1f);
            greenCounts[bucket] += (ushort)((colors[i].g) + 0.1f);
            blueCounts[bucket] += (ushort)((colors[i].b) + 0.1f);
            alphaCounts[bucket] += (ushort)((colors[i].a) + 0.1f);
        }

        Color[] colors_remap = new Color[256];
        for (int i = 0; i < colors_remap.Length; i++)
        {
            // A bucket is labelled by the first channel, in red, green, blue order, with more than
            // 8 such pixels; only red and blue labels are counted.
            if (redCounts[i] > 8)
            {
                colors_remap[i] = Color.red;
                count_R++;
            }
            else if (greenCounts[i] > 8)
            {
                colors_remap[i] = Color.green;
            }
            else if (blueCounts[i] > 8)
            {
                colors_remap[i] = Color.blue;
                count_B++;
            }
        }

        // Integer division, so this is 1 only when there are no blue buckets and at least one red;
        // 0 when there are neither.
        int areaPer = count_R + count_B > 0 ? count_R / (count_R + count_B) : 0;
    }

    public void RenederToSprite(out Sprite nowSprite)
    {
        int width = _renderTex.width;
        int hight = _renderTex.height;

        // A new texture each call, owned by the returned sprite's caller; RenderTexture.active is
        // left pointing at _renderTex.
        Texture2D mostLikelyTexture = new Texture2D(width, hight);
        RenderTexture.active = _renderTex;
        mostLikelyTexture.ReadPixels(new Rect(0, 0, width, hight), 0, 0);
        mostLikelyTexture.Apply();

        nowSprite = Sprite.Create(mostLikelyTexture, new Rect(0, 0, width, hight), new Vector2(0.5f, 0.5f));
    }
    /// <summary>
    /// 渲染贴图保存
    /// </summary>
    /// <param name="nowTexture"></param>
    public void RenederToTexture(out Texture2D nowTexture)
    {
        int width = _renderTex.width;
        int hight = _renderTex.height;

        // The caller owns the new texture; RenderTexture.active stays set to _renderTex.
        nowTexture = new Texture2D(width, hight);
        RenderTexture.active = _renderTex;
        nowTexture.ReadPixels(new Rect(0, 0, width, hight), 0, 0);
        nowTexture.Apply();
    }


    public void UpdateBrushMaterial()
    {
        Destroy(_paintBrushMat);
        // tex and offset are copied into the material only here, so this must run again after
        // either changes.
        _paintBrushMat = new Material(_paintBrushShader);
        _paintBrushMat.SetTexture("_BrushTex", _defaultBrushTex);
        _paintBrushMat.SetTexture("_LimitTex", tex);
        _paintBrushMat.SetVector("_Offset", offset);
        _paintBrushMat.SetColor("_Color", _defaultColor);
        _paintBrushMat.SetFloat("_Size", _brushSize);
    }

    /// <summary>
    /// 将_lastPoint和point之间距离_brushLerpSize大小的点依次绘制到RT上
    /// </summary>
    private void LerpPaint(Vector2 point)
    {
        Paint(point);

        // The first point of a stroke is only stamped and remembered.
        if (_lastPoint == Vector2.zero)
        {
            _lastPoint = point;
            return;
        }

        var distance = Vector2.Distance(point, _lastPoint);

        if (distance > _brushLerpSize)
        {
            Vector2 direction = (point - _lastPoint).normalized;
            // Gap filling: stamps step from _lastPoint toward point; e.g. distance 10 at spacing 4
            // gives count 2, stamps at 4 and 8, the stamp at point itself already made above.
            var count = (int)(distance / _brushLerpSize);
            for (int i = 0; i < count; i++)
            {
                Vector2 newPoint = _lastPoint + direction * (i + 1) * _brushLerpSize;
                Paint(newPoint);
            }
        }

        _lastPoint = point;
    }

    /// <summary>
    /// 在指定的位置绘制
    /// </summary>
    private void Paint(Vector2 point)
    {

        // Points outside the canvas area are ignored.
        if (point.x < 0 || point.x > _screenWidth * SpriteMake.SetSize.x || point.y < 0 || point.y > _screenHeight * SpriteMake.SetSize.y)
        {
            return;
        }

        //目标区域的绝对位置
        Vector2 uv = new Vector2(point.x / (_screenWidth * SpriteMake.SetSize.x), point.y / (_screenHeight * SpriteMake.SetSize.y));
        _paintBrushMat.SetVector("_UV", uv);
        Graphics.Blit(_renderTex, _renderTex, _paintBrushMat);
    }

    /// <summary>
    /// 第一个参数要映射的数（1~100），后两个参数是映射的范围
    /// </summary>
    /// <returns>The map.</returns>
    /// <param name="value">The value to map.</param>
    /// <param name="startValue">Start of the target range.</param>
    /// <param name="enValue">End of the target range.</param>
    private float Remap(float value, float startValue, float enValue)
    {
        // Maps 1 to 0 and 100 to 1 linearly, then onto startValue..enValue; values outside 1 to
        // 100 extrapolate.
        float tmpValue = (value - 1) / (100 - 1);

        tmpValue = (enValue - startValue) * tmpValue + startValue;

        return tmpValue;
    }

}

/*
 * Tracks how much of a shape has been painted, with a grid of widthCell by hightCell cells over a
 * screen rect. IniteTexturePos reads the shape's alpha inside rect and marks each cell 0 (ignored)
 * or -1 (to paint), clears interior cells whose four neighbours are all to paint, and snapshots
 * the result. ChickPosRect and RemovePosRect flip cells between -1 and 1 as strokes pass,
 * ResetComplete restores the snapshot, and ChickComplete returns the painted fraction. TouchInfo
 * holds per-shape arrays and converts rects laid out for 1920 by 1080 to the current screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TouchInfo
{

    public int[] WidthCell;
    public int[] HightCell;
    public float[] Ratio;
    public float[] Complete;

    public int[] x_Max;
    public int[] x_Min;
    public int[] y_Max;
    public int[] y_Min;
    public Rect[] rect; //判定区域2
    public Vector2 texSize;
    public Color BgColor;

    /// <summary>
    /// Reads the rect's fields as xMax, xMin, yMax, yMin; since setting xMax keeps x and setting
    /// xMin keeps xMax, the result spans origin.y to origin.x across and origin.height to
    /// origin.width up.
    /// </summary>
    public static Rect ChangeForRect(Rect rect)
    {
        Rect origin = rect;
        rect.xMax = origin.x;
        rect.xMin = origin.y;
        rect.yMax = origin.width;
        rect.yMin = origin.height;
        return rect;
    }

    //设置对应分辨率的偏移量
    public static Rect ChangeForSceen(Rect rect)
    {
        float standardHight = 1080;
        float standardWidth = 1920;

        Rect newRect = ChangeForRect(rect);

        // Scales by the height ratio only and re-centres on the screen centre; e.g. on 2560 by
        // 1440, rateH is 1.333 and x 960 maps to 1280, the new centre.
        float rateH = Screen.height / standardHight;

        newRect.width = newRect.width * rateH;
        newRect.height = newRect.height * rateH;
        newRect.x = (newRect.x - standardWidth / 2) * rateH + (Screen.width - standardWidth) / 2 + standardWidth / 2;
        newRect.y = (newRect.y - standardHight / 2) * rateH + (Screen.height - standardHight) / 2 + standardHight / 2;
        Debug.LogWarning(newRect);
        return newRect;
    }
}

//判定区域，
public class TouchPosAnalyze
{
    private int widthCell;
    private int hightCell;

    private int width, hight;
    private Vector2 offset;
    private Rect rect;

    List<int> nIgnore;

    /// <summary>
    /// Cell states: 0 ignored, -1 still to paint, 1 painted; all 0 until IniteTexturePos runs.
    /// </summary>
    private List<int> cellComplete;
    /// <summary>
    /// Filled by IniteTexturePos and copied back by ResetComplete.
    /// </summary>
    private List<int> oldcellComplete;
    private float completeRatio;

    public TouchPosAnalyze(Rect tmpRect, int tmpWidthCell = 6, int tmpHightCell = 6, float tmpRatio = 0.5f)
    {
        widthCell = tmpWidthCell;
        hightCell = tmpHightCell;
        completeRatio = tmpRatio;
        rect = tmpRect;

        cellComplete = new List<int>();
        oldcellComplete = new List<int>();
        for (int i = 0; i < tmpWidthCell * tmpHightCell; i++)
        {
            cellComplete.Add(0);
        }
    }

    public void IniteTexturePos(Texture2D texture)
    {
        //区域集合
        float[] cellAlpha = new float[widthCell * hightCell];
        //获取rect区域的像素集合
        Color[] pixels = texture.GetPixels((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height);
        int n;
        // E.g. rect 120 by 120 with 6 by 6 cells: pixel 250 is column 10, row 2, both inside the
        // first 20-pixel band, so it lands in cell 0.
        for (int i = 0; i < pixels.Length; i++)
        {
            // Maps pixel i, counted row-major inside rect, to grid cell column + row * widthCell.
            n = (int)((float)(widthCell * (i % (int)rect.width)) / (int)rect.width)
              + (int)((float)(hightCell * (i / ((int)rect.width))) / (int)rect.height) * widthCell;
            cellAlpha[n] += pixels[i].a;
        }

        // The cell area: the cell's width times its height.
        int cellArea = (int)((rect.width / (widthCell)) * (rect.height / hightCell));
        for (int i = 0; i < cellComplete.Count; i++)
        {
            if (cellAlpha[i] < completeRatio * cellArea)
            {
                cellComplete[i] = 0;
            }
            else
            {
                cellComplete[i] = -1;
            }
        }
        // A copy, so cells changed earlier in the loop do not affect the neighbour checks for
        // later cells.
        List<int> checkComplete = new List<int>(cellComplete);
        for (int i = 0; i < cellComplete.Count; i++)
        {
            //对边缘赋值
            if (checkComplete[i] == -1)
            {
                // Cells in the first or last column, and through the index checks below the first
                // and last rows, keep -1 so the outline must be painted.
                if (i % widthCell != 0 && i % widthCell != widthCell - 1)
                {
                    if (i - widthCell > 0 && i + widthCell < widthCell * hightCell)//x边界
                    {
                        if (checkComplete[i - 1] == -1 && checkComplete[i + 1] == -1 && checkComplete[i - widthCell] == -1 && checkComplete[i + widthCell] == -1)
                        {

                            cellComplete[i] = 0;
                        }
                    }
                }
            }

            oldcellComplete.Add(cellComplete[i]);

        }
    }

    //某个坐标与Block相切
    public void ChickPosRect(Vector2 pos)
    {
        float xMin = rect.xMin;
        float xMax = rect.xMax;
        float yMin = rect.yMin;
        float yMax = rect.yMax;

        if (xMin < pos.x && pos.x < xMax && yMin < pos.y && pos.y < yMax)
        {
            int x;
            int y;

            // E.g. rect x from 100 to 220 with 6 columns: pos.x 150 gives (int)(6 * 50 / 120) = 2.
            x = (int)(widthCell * ((pos.x - xMin) / (xMax - xMin)));
            y = (int)(hightCell * ((pos.y - yMin) / (yMax - yMin)));
            int n = x % widthCell + y * widthCell;

            // Only cells still to paint become painted; ignored cells stay 0.
            if (cellComplete[n] == -1)
            {
                cellComplete[n] = 1;
            }
        }

    }

    //某个坐标与Block相切
    public void RemovePosRect(Vector2 pos)
    {
        float xMin = rect.xMin;
        float xMax = rect.xMax;
        float yMin = rect.yMin;
        float yMax = rect.yMax;

        if (xMin < pos.x && pos.x < xMax && yMin < pos.y && pos.y < yMax)
        {
            int x;
            int y;

            x = (int)(widthCell * ((pos.x - xMin) / (xMax - xMin)));
            y = (int)(hightCell * ((pos.y - yMin) / (yMax - yMin)));
            int n = x % widthCell + y * widthCell;

            // Erasing returns only painted cells to -1.
            if (cellComplete[n] == 1)
            {
                cellComplete[n] = -1;
            }
        }

    }

    public void ResetComplete()
    {
        // Copies the snapshot so later strokes do not change it.
        cellComplete = new List<int>();
        for (int i = 0; i < oldcellComplete.Count; i++)
        {
            this.cellComplete.Add(oldcellComplete[i]);
        }
    }

    public void InitComplete()
    {
        this.cellComplete.Clear();
        this.cellComplete = null;
    }
    public float ChickComplete()
    {
        if (cellComplete == null)
        {
            // -1 signals that InitComplete has dropped the cell list.
            return -1;
        }
        int painted = 0;
        int unpainted = 0;
        foreach (var c in cellComplete)
        {
            if (c != -1)
            {
                if (c == 1)
                {
                    painted++;
                }
            }
            else
            {
                unpainted++;
            }
        }
        // Ignored cells count on neither side; e.g. 3 painted and 9 still to paint give 0.25, and
        // with no -1 or 1 cells the float division is 0 / 0.
        return (float)painted / (painted + unpainted);
    }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws the guide hand's strokes into the texture of the RawImage beside it; PointPath feeds it
/// the hand's screen point.
/// </summary>
public class DrawMask : MonoBehaviour
{
    public static DrawMask instance;

    public Vector2 pathPos;

    private List<List<Vector2>> lines = new List<List<Vector2>>();

    private bool inMove = false;

    private RawImage rawImage;

    private void Awake()
    {
        instance = this;
        // Draws into its own copy, so every opening starts with a blank mask.
        rawImage = GetComponent<RawImage>();
        rawImage.texture = Instantiate(rawImage.texture);
    }

    public void StartMove()
    {
        lines.Add(new List<Vector2>());
        inMove = true;
    }

    public void InMove()
    {
        if (!inMove)
        {
            return;
        }
        List<Vector2> line = lines[lines.Count - 1];
        line.Add(pathPos);
        Texture2D texture = rawImage.texture as Texture2D;
        if (texture == null)
        {
            return;
        }
        // Screen points are scaled to the texture, and the segment from the last point is drawn.
        Vector2 scale = new Vector2((float)texture.width / Screen.width, (float)texture.height / Screen.height);
        Vector2 from = line.Count > 1 ? line[line.Count - 2] : pathPos;
        int steps = (int)(Vector2.Distance(from, pathPos) * scale.x) + 1;
        for (int i = 0; i <= steps; i++)
        {
            Vector2 point = from + (pathPos - from) * ((float)i / steps);
            texture.SetPixel((int)(point.x * scale.x), (int)(point.y * scale.y), Color.white);
        }
        texture.Apply();
    }

    public void EndMove()
    {
        inMove = false;
    }

    public void DestroyList()
    {
        lines.Clear();
    }
}

/*
 * Shows a given texture in this object's RawImage at the texture's native pixel size, through a
 * static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class rawImageTest : MonoBehaviour
{
    private RawImage m_Image;
    public static rawImageTest instance;
    void Start()
    {
        m_Image = GetComponent<RawImage>();
        instance = this;
    }
    public void SetRawImage(Texture2D texture)
    {
        m_Image.texture = texture;
        //按照图片大小显示图片
        m_Image.SetNativeSize();
    }
}

/*
 * Builds a PngSize-square canvas texture (curPng) and fills it, slot by slot, from the sprite
 * slices of a Resources sheet. AddListSprite loads the slices into spriteInfos, takes the sheet
 * texture named with "_tex" as mainTexture, and copies every "z_" slice from it straight onto the
 * canvas shown in rawImage. SetCurSprite drives a cursor, nCurSprite: it masks a painting by a
 * limit image, crops and scales it into the current slot, clears the previous slot, or resets the
 * canvas. The constructor must run first, since it creates the canvas and sets the static
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

//用贴图创建
public class TextureResMgr
{

	/// <summary>
	/// Incremented for every sprite AddListSprite adds and never reset, so repeated loads add up.
	/// </summary>
	public int spriteCount;
	private Texture2D curPng;

	//精灵的属性
	public struct TextureInfo
	{
		//起始坐标X
		public int x;
		//起始坐标Y
		public int y;
		//长度
		public int width;
		//高度
		public int height;

		public float pivot_X;
		public float pivot_Y;

		public Vector2 offset;

		public string name;

		//构造器
		public TextureInfo(Sprite sprite)
		{
			x = (int)sprite.textureRect.x;
			y = (int)sprite.textureRect.y;
			width = (int)sprite.textureRect.width;
			height = (int)sprite.textureRect.height;
			pivot_X = sprite.pivot.x;
			pivot_Y = sprite.pivot.y;
			// Distance of the pivot from the rect centre as a fraction of SpriteMake.displaySize;
			// e.g. a 200-wide rect with pivot x 150 and displaySize.x 1000 gives (150 - 100) /
			// 1000 = 0.05.
			offset = new Vector2((sprite.pivot.x - sprite.textureRect.width / 2) / SpriteMake.displaySize.x,
							(sprite.pivot.y - sprite.textureRect.height / 2) / SpriteMake.displaySize.y);
			name = sprite.name;
		}

	}


	//集合
	private List<TextureInfo> spriteInfos;
	/// <summary>
	/// Index in spriteInfos of the slot to paint next; SetCurSprite moves it forward,
	/// DeleteTextureInPng moves it back and InitePng sets it to 0.
	/// </summary>
	private int nCurSprite;

	public Texture2D CurPng { get => curPng; }
	public List<TextureInfo> SpriteInfos { get => spriteInfos; }
	/// <summary>
	/// Field initializers run before the constructor body, so the first canvas is 1024 square.
	/// </summary>
	public int PngSize = 1024;
	public static TextureResMgr instance;
	/// <summary>
	/// Makes SavePngInLocal write at most once per canvas; InitePng clears it.
	/// </summary>
	bool haveSave = false;
	//主图片
	[HideInInspector]
	public Texture2D mainTexture;

	public RawImage rawImage;
	string myName;

	/// <summary>
	/// Rect of the last stored painting; ClearTextureInPng sizes its blank texture from it.
	/// </summary>
	Rect beforeRect;
	public TextureResMgr(RawImage raw, string name)

	{
		rawImage = raw;
		myName = name;

		instance = this;

		InitePng();
	}


	//底图
	private void InitePng()
	{
		curPng = new Texture2D(PngSize, PngSize);
		// A new Color array is all (0,0,0,0), so the canvas starts fully transparent.
		Color[] colors = new Color[PngSize * PngSize];
		curPng.SetPixels(colors);
		curPng.Apply();

		nCurSprite = 0;
		haveSave = false;
	}


	//缩放图片
	private Texture2D ScaleTexture(Texture2D source, float targetWidth, float targetHeight)
	{
		// Each result pixel (j, i) samples the source at (j / width, i / height), so the source is
		// stretched to the target size whatever its aspect ratio; the caller owns the returned
		// texture.
		Texture2D result = new Texture2D((int)targetWidth, (int)targetHeight);

		// 双线性过滤算法
		for (int i = 0; i < result.height; i++)
		{
			for (int j = 0; j < result.width; j++)
			{
				Color newcolor = source.GetPixelBilinear((float)j / result.width, (float)i / result.height);
				result.SetPixel(j, i, newcolor);
			}
		}

		result.Apply();

		return result;
	}

	//存到图片中
	private void SaveTextureInPng(int nSprite, Texture2D tmpTexture)
	{
		if (curPng == null)
		{
			InitePng();
		}

		// The block read from tmpTexture is centred at (0.5 - offset) of SpriteMake.displaySize;
		// e.g. offset.x 0.05, displaySize.x 1000 and width 200 give a start x of 0.45 * 1000 - 100
		// = 350.
		float offsetX = (0.5f - spriteInfos[nCurSprite].offset.x);
		float offsetY = (0.5f - spriteInfos[nCurSprite].offset.y);

		curPng.SetPixels(spriteInfos[nSprite].x, spriteInfos[nSprite].y,
						spriteInfos[nSprite].width, spriteInfos[nSprite].height,
						tmpTexture.GetPixels((int)(offsetX * SpriteMake.displaySize.x - 0.5f * spriteInfos[nCurSprite].width),
											(int)(offsetY * SpriteMake.displaySize.y - 0.5f * spriteInfos[nCurSprite].height),
											spriteInfos[nCurSprite].width, spriteInfos[nCurSprite].height));

		curPng.Apply();
	}


	//保存对应选区的图片，（最后一步保存时，数值需要进行转换）
	//参数1  选中的选区编号
	//参数2  视图集合
	//参数3  区域
	private void SaveTextureInPng(int nSprite, Texture2D tmpTexture, Rect rect)
	{

		//获取对应区域的贴图
		Texture2D newTexture = new Texture2D((int)(rect.width / SpriteMake.SetSize.x), (int)(rect.height / SpriteMake.SetSize.y));
		// The rect is in screen units; dividing by SpriteMake.SetSize converts it to tmpTexture
		// pixels, e.g. x 400 with SetSize.x 2 reads from column 200.
		newTexture.SetPixels(tmpTexture.GetPixels((int)(rect.x / SpriteMake.SetSize.x), (int)(rect.y / SpriteMake.SetSize.y),
												(int)(rect.width / SpriteMake.SetSize.x), (int)(rect.height / SpriteMake.SetSize.y)));


		if (curPng == null)
		{
			InitePng();
		}
		//缩放比例与选择的Sprite资源一致，
		Texture2D cropTexture = newTexture;
		// Scaling to the slot's exact size makes the pixel array length equal width times height,
		// which the SetPixels block call below requires.
		newTexture = ScaleTexture(newTexture, spriteInfos[nSprite].width, spriteInfos[nSprite].height);
		curPng.SetPixels(spriteInfos[nSprite].x, spriteInfos[nSprite].y,
						spriteInfos[nSprite].width, spriteInfos[nSprite].height,
						newTexture.GetPixels());
		// Both intermediate textures are destroyed here; only curPng keeps the pixels.
		GameObject.DestroyImmediate(cropTexture);
		GameObject.DestroyImmediate(newTexture);
		newTexture = null;
		curPng.Apply();

		beforeRect = rect;
	}

	//清除选择框的贴图
	private void ClearTextureInPng(int nSprite)
	{
		//创建空白贴图
		Texture2D newTexture = new Texture2D((int)(beforeRect.width / SpriteMake.SetSize.x), (int)(beforeRect.height / SpriteMake.SetSize.y));
		Color[] emptyColor = new Color[newTexture.width * newTexture.height];
		newTexture.SetPixels(emptyColor);

		curPng.SetPixels(spriteInfos[nSprite].x, spriteInfos[nSprite].y, spriteInfos[nSprite].width, spriteInfos[nSprite].height, newTexture.GetPixels());
		curPng.Apply();
	}

	public void DeleteTextureInPng(int nSprite)
	{
		// "z_" parts are never painted, so the painted part before them is cleared, and the cursor
		// returns to it.
		while (nSprite > 0 && spriteInfos[nSprite].name.StartsWith("z_"))
			nSprite--;
		nCurSprite = nSprite;
		Debug.LogWarning("DeleteTextureInPng");
		// A fresh array is transparent, so this blanks the slot's whole block on the canvas.
		Color[] emptyColor = new Color[spriteInfos[nSprite].width * spriteInfos[nSprite].height];
		curPng.SetPixels(spriteInfos[nSprite].x, spriteInfos[nSprite].y,
						spriteInfos[nSprite].width, spriteInfos[nSprite].height, emptyColor);
		curPng.Apply();
	}

	//保存结果到Png
	public void SavePngInLocal(string pngName)
	{
		// Later calls do nothing until InitePng starts a new canvas.
		if (!haveSave)
		{
			haveSave = true;

			LoadRes.instance.SavePngInLocal(pngName, curPng);

		}
	}

	/// <summary>
	/// Leaves curPng null; both SaveTextureInPng overloads rebuild a blank canvas through InitePng
	/// when they find it null.
	/// </summary>
	private void DesPng()
	{
		GameObject.DestroyImmediate(curPng);
		curPng = null;

	}

	public void SetCurSprite(int n, Rect rect, Texture2D paintImage = null, Texture2D limiteImage = null)
	{
		// Only storing a painting (n = 1) needs the images; reset and delete run without them.
		Texture2D texture = null;
		if (paintImage != null && limiteImage != null)
		{
			//填充的图标去除颜色，做Alpha处理
			Texture2D newlimiteImage = ScaleTexture(limiteImage, paintImage.width, paintImage.height);
			Color[] paint = paintImage.GetPixels();
			Color[] limit = newlimiteImage.GetPixels();
			GameObject.DestroyImmediate(newlimiteImage);
			Color[] dataColor = new Color[paint.Length];
			for (int i = 0; i < dataColor.Length; i++)
			{
				// Colour multiplication is per channel, so the result keeps the painting's RGB and
				// takes its alpha only from the limit image; where the limit has alpha 0 the pixel
				// becomes transparent.
				dataColor[i] = new Color(paint[i].r, paint[i].g, paint[i].b, 1) * new Color(1, 1, 1, limit[i].a);
			}

			texture = new Texture2D(paintImage.width, paintImage.height);
			texture.SetPixels(dataColor);
			texture.Apply();
		}
		// n = 0 resets the canvas, -1 clears the last stored slot and steps back to it, 1 stores the
		// painting in the current slot and moves on; other values only build the masked texture.
		switch (n)
		{

			case 0:
				InitePng();
				nCurSprite = 0;
				break;
			case -1:
				// DeleteTextureInPng steps the cursor back itself.
				DeleteTextureInPng(nCurSprite - 1);
				break;
			case 1:
				//b保存每个形状的像素
				SaveTextureInPng(nCurSprite, texture, rect);

				nCurSprite++;
				// "z_" parts are copied up front and never painted, so their slots are passed over.
				while (nCurSprite < spriteInfos.Count && spriteInfos[nCurSprite].name.StartsWith("z_"))
					nCurSprite++;
				break;
		}
		GameObject.DestroyImmediate(texture);
	}


	public void AddListSprite(string imageName)
	{
		Debug.LogWarning("imageName: " + imageName);
		// Each call starts a new list, dropping slots from any earlier sheet.
		spriteInfos = new List<TextureInfo>();
		UnityEngine.Object[] objs = Resources.LoadAll(imageName);
		// Starts at 1, so the first object LoadAll returns is never examined.
		for (int i = 1; i < objs.Length; i++)
		{
			// Only the first object named imageName + "_tex" becomes mainTexture; once it is set,
			// another such texture goes to the else branch, fails the Sprite cast and is skipped.
			if (objs[i].name == imageName + "_tex" && mainTexture == null)
			{
				mainTexture = objs[i] as Texture2D;
				if (mainTexture != null)
				{
					Debug.LogWarning("my format : " + mainTexture.format);
				}

			}
			else
			{
				Sprite sprite = objs[i] as Sprite;
				if (sprite != null)
				{
					Debug.LogError("name: " + sprite.name);
					TextureInfo textureInfo = new TextureInfo(sprite);
					spriteInfos.Add(textureInfo);
					spriteCount++;
					// Runs as each sprite is added, so a "z_" sprite needs mainTexture to be set
					// by then.
					IniteTexture(textureInfo);
				}
			}
		}
	}

	//初始化贴图
	private void IniteTexture(TextureInfo info)
	{
		// "z_" slices are copied from the same rect of mainTexture, which is why SetCurSprite and
		// DeleteTextureInPng pass over their slots; rawImage is pointed at the canvas and resized
		// to it each time.
		if (info.name.StartsWith("z_"))
		{
			curPng.SetPixels(info.x, info.y, info.width, info.height, mainTexture.GetPixels(info.x, info.y, info.width, info.height));
			curPng.Apply();
			Debug.LogWarning("IniteTexture");
			rawImage.texture = curPng;
			rawImage.SetNativeSize();
		}
	}
}

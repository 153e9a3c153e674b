// Stand-in for UnityEngine's textures, materials, cameras, renderers, sprites, WWW and audio (not
// Unity): textures hold real pixels (bottom row first, as in Unity), PNG/JPG go through
// StbImageSharp and StbImageWriteSharp; no shader runs and no sound device plays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4 }
    public enum RenderTextureFormat { Default = 7 }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        internal Color[] pixels;

        internal void Fill(Color c)
        {
            for (int i = 0; i < pixels.Length; i++) pixels[i] = c;
        }

        internal Color Sample(float u, float v)
        {
            int x = Math.Min(width - 1, Math.Max(0, (int)(u * width)));
            int y = Math.Min(height - 1, Math.Max(0, (int)(v * height)));
            return pixels[y * width + x];
        }

        internal override Object Copy()
        {
            var t = (Texture)base.Copy();
            t.pixels = (Color[])pixels.Clone();
            t.name = name + "(Clone)";
            return t;
        }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format => TextureFormat.RGBA32;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        internal static Texture2D Decode(byte[] bytes, string name)
        {
            var img = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            var tex = new Texture2D(img.Width, img.Height) { name = name };
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    int i = ((img.Height - 1 - y) * img.Width + x) * 4;
                    tex.pixels[y * img.Width + x] = new Color(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f);
                }
            return tex;
        }

        internal static Texture2D Read(string file, string name) => Decode(File.ReadAllBytes(file), name);

        byte[] Bytes()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    data[i] = To8(c.r); data[i + 1] = To8(c.g); data[i + 2] = To8(c.b); data[i + 3] = To8(c.a);
                }
            return data;
        }

        static byte To8(float f) => (byte)Math.Round(Math.Min(1, Math.Max(0, f)) * 255);

        public byte[] EncodeToPNG()
        {
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(Bytes(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        public byte[] EncodeToJPG()
        {
            using var ms = new MemoryStream();
            new ImageWriter().WriteJpg(Bytes(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, 75);
            return ms.ToArray();
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
                throw new ArgumentException("Texture rectangle is out of bounds");
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Texture rectangle is out of bounds");
            for (int j = 0; j < blockHeight; j++) Array.Copy(colors, j * blockWidth, pixels, (y + j) * width + x, blockWidth);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color P(int x, int y) => pixels[Math.Min(height - 1, Math.Max(0, y)) * width + Math.Min(width - 1, Math.Max(0, x))];
            return Color.Lerp(Color.Lerp(P(x0, y0), P(x0 + 1, y0), tx), Color.Lerp(P(x0, y0 + 1), P(x0 + 1, y0 + 1), tx), ty);
        }

        public void Apply() { }

        /// <summary>Reads from RenderTexture.active, or from the screen when none is active.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active ?? Engine.screen;
            src.Realize();
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    if (sx >= 0 && sy >= 0 && sx < src.width && sy < src.height) SetPixel(destX + i, destY + j, src.pixels[sy * src.width + sx]);
                }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        internal (Color background, List<(Texture texture, Color color)> draws)? pending;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public RenderTexture(int width, int height, int depth, Experimental.Rendering.GraphicsFormat format) : this(width, height, depth) { }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
            => new RenderTexture(width, height, depthBuffer);

        // Draws the last camera render: its background, then each texture times its colour over
        // the whole target, blended by alpha.
        internal void Realize()
        {
            if (pending == null) return;
            var (background, draws) = pending.Value;
            pending = null;
            Fill(background);
            foreach (var (tex, color) in draws)
            {
                if (tex == null || tex.destroyed) continue;
                if (tex is RenderTexture rt) rt.Realize();
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        var c = tex.Sample((x + 0.5f) / width, (y + 0.5f) / height) * color;
                        ref var d = ref pixels[y * width + x];
                        d = new Color(c.r * c.a + d.r * (1 - c.a), c.g * c.a + d.g * (1 - c.a), c.b * c.a + d.b * (1 - c.a), c.a + d.a * (1 - c.a));
                    }
            }
        }
    }

    public static class Graphics
    {
        /// <summary>Copies source into dest, or clears dest when source is null; no shader runs.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            if (dest == null || ReferenceEquals(source, dest)) return;
            dest.pending = null;
            if (source == null) { dest.Fill(Color.clear); return; }
            if (source is RenderTexture rt) rt.Realize();
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.pixels[y * dest.width + x] = source.Sample((x + 0.5f) / dest.width, (y + 0.5f) / dest.height);
        }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }

        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
        public void SetFloat(string name, float value) => vectors[name] = new Vector4(value, 0, 0, 0);
        public void SetVector(string name, Vector4 value) => vectors[name] = value;

        internal override Object Copy()
        {
            var m = (Material)base.Copy();
            m.textures = new Dictionary<string, Texture>(textures);
            m.colors = new Dictionary<string, Color>(colors);
            m.vectors = new Dictionary<string, Vector4>(vectors);
            m.name = name + "(Clone)";
            return m;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        bool ownMaterial;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }

        /// <summary>As in Unity, the first access gives this renderer its own copy.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial && m_Material != null) { m_Material = Instantiate(m_Material); ownMaterial = true; }
                return m_Material;
            }
            set { m_Material = value; ownMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, textureRect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture.name };
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int cullingMask = -1;
        public float depth;
        public float orthographicSize = 5;

        public static Camera main =>
            Engine.All().Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        float PixelsPerUnit => Screen.height / (2 * orthographicSize);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - Screen.width / 2f) / PixelsPerUnit + c.x, (p.y - Screen.height / 2f) / PixelsPerUnit + c.y, p.z + c.z);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public RenderMode renderMode;
    }

    /// <summary>Loads file:// images at once; a missing file gives no texture.</summary>
    public class WWW
    {
        readonly string path;
        public WWW(string url) { path = url.StartsWith("file://") ? url.Substring(7) : url; }
        public bool isDone => true;
        public Texture2D texture => File.Exists(path) ? Texture2D.Read(path, Path.GetFileName(path)) : null;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>No sound device: a clip counts as playing for its length, or while looping.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        bool playing;
        float startTime;

        public void Play() { playing = clip != null; startTime = Engine.time; }
        public void Stop() { playing = false; }
        public bool isPlaying => playing && clip != null && (loop || Engine.time - startTime < clip.length);
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { B8G8R8A8_UNorm = 88 }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser { }
}

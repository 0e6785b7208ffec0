// Stand-in for Unity's rendering types. There is no renderer: renderers keep their values, cameras convert coordinates,
// and textures hold real pixels (blank unless written) that encode to and decode from PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Texture2D keeps real RGBA pixels, bottom row first, and passes them to Png to write or read
    /// PNG bytes. The other types only keep the values set on them. Camera converts coordinates
    /// from its position, orthographicSize and pixel size. Nothing is drawn.
    /// </summary>
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// format and mipChain are ignored, so every texture stores 32-bit RGBA, unlike Unity,
        /// which uses the format and mipmaps asked for.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            Resize(width, height);
        }

        public bool Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color32[w * h];
            return true;
        }

        public Color GetPixel(int x, int y) => pixels[Clamp(y, height) * width + Clamp(x, width)];

        static int Clamp(int v, int size) => v < 0 ? 0 : v >= size ? size - 1 : v;

        public void SetPixel(int x, int y, Color c)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            pixels[y * width + x] = c;
        }

        public Color[] GetPixels() => pixels.Select(p => (Color)p).ToArray();

        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var result = new Color[w * h];
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++) result[j * w + i] = GetPixel(x + i, y + j);
            return result;
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        public void SetPixels32(Color32[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));

        /// <summary>
        /// Does nothing: pixel writes take effect at once, while Unity uploads them to the GPU only
        /// on Apply.
        /// </summary>
        public void Apply() { }

        public void Apply(bool updateMipmaps) { }

        /// <summary>Reads from the active render target. Nothing is rendered, so the area read is cleared to black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.black);
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) => ReadPixels(source, destX, destY);

        public byte[] EncodeToPNG() => Png.Encode(width, height, pixels);

        /// <summary>
        /// Reads only 8-bit RGB or RGBA PNG and returns false otherwise, while Unity's LoadImage
        /// also reads JPG.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (!Png.Decode(data, out int w, out int h, out var px)) return false;
            width = w;
            height = h;
            pixels = px;
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        /// <summary>
        /// depth is ignored, Create always returns true and Release does nothing, since no GPU
        /// surface exists here, unlike in Unity.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public bool Create() => true;

        public void Release() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        /// <summary>
        /// Centered at the origin whatever the pivot, unlike Unity: pivot 0,0 on a 4 by 4 sprite at
        /// 4 pixels per unit has center 0.5,0.5 there and 0,0 here.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name };

        /// <summary>A blank placeholder for art that is not here.</summary>
        public static Sprite Blank(string name)
        {
            var s = Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 4f);
            s.name = name;
            return s;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name, found or not, gives a new Shader, while Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Copies only color and shader, not values set with SetInt, SetFloat or SetTextureOffset,
        /// while Unity copies all properties.
        /// </summary>
        public Material(Material source) { color = source.color; shader = source.shader; }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;

        public void SetInt(string name, int value) => properties[name] = value;
        public void SetFloat(string name, float value) => properties[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => properties[name + "_Offset"] = value;
        public int GetInt(string name) => properties.TryGetValue(name, out var v) && v is int i ? i : 0;
        public float GetFloat(string name) => properties.TryGetValue(name, out var v) && v is float f ? f : 0f;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        [SerializeField] Material m_Material;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public Material material
        {
            get => m_Material ??= new Material();
            set => m_Material = value;
        }

        /// <summary>
        /// Sized by lossyScale around the position, not measured from the sprite or mesh as in
        /// Unity.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public Color32[] colors32 { get => colors.Select(c => (Color32)c).ToArray(); set => colors = value.Select(c => (Color)c).ToArray(); }
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh
        {
            get => sharedMesh ??= new Mesh();
            set => sharedMesh = value;
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public float startWidth = 1f;
        public float endWidth = 1f;
        public Color startColor = Color.white;
        public bool loop;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 p) => positions[index] = p;
        public void SetPositions(Vector3[] ps)
        {
            positions = (Vector3[])ps.Clone();
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 1f;
        public float startWidth = 1f;
        public float endWidth;
        public void Clear() { }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Font : Object { }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
        public Font font;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Color backgroundColor = Color.black;
        public float depth;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera") && c.enabled);

        public int pixelWidth => (int)(rect.width * (targetTexture != null ? targetTexture.width : Screen.width));
        public int pixelHeight => (int)(rect.height * (targetTexture != null ? targetTexture.height : Screen.height));
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        /// <summary>
        /// Treats every camera as orthographic and unrotated, unlike Unity: the conversions only
        /// shift by position and scale by these half extents, and z is a plain difference of z
        /// values.
        /// </summary>
        Vector2 HalfExtents => new Vector2(orthographicSize * aspect, orthographicSize);

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = transform.position;
            var h = HalfExtents;
            return new Vector3((p.x - c.x) / (2 * h.x) + 0.5f, (p.y - c.y) / (2 * h.y) + 0.5f, p.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var c = transform.position;
            var h = HalfExtents;
            return new Vector3(c.x + (v.x - 0.5f) * 2 * h.x, c.y + (v.y - 0.5f) * 2 * h.y, c.z + v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));

        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);

        /// <summary>No renderer: rendering leaves the target as it is.</summary>
        public void Render() { }
    }

    /// <summary>Editor-only drawing: nothing to draw here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    /// <summary>Immediate drawing: there is no renderer, so drawing leaves the target as it is.</summary>
    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;
        public static void DrawTexture(Rect screenRect, Texture texture) { }
    }

    public static class GL
    {
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    [Serializable]
    public class AnimationCurve
    {
    }

    /// <summary>PNG for RGBA8 pictures: writes filter 0; reads 8-bit RGB and RGBA with any filter.</summary>
    internal static class Png
    {
        static readonly uint[] crcTable = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        static uint Crc(byte[] data, int offset, int length)
        {
            uint c = 0xFFFFFFFFu;
            for (int i = offset; i < offset + length; i++) c = crcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[data.Length + 4];
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, buf, 0);
            Array.Copy(data, 0, buf, 4, data.Length);
            WriteBE(s, (uint)data.Length);
            s.Write(buf, 0, buf.Length);
            WriteBE(s, Crc(buf, 0, buf.Length));
        }

        static void WriteBE(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        static uint ReadBE(byte[] b, int o) => (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);

        internal static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var p = pixels[y * width + x];
                    raw.WriteByte(p.r); raw.WriteByte(p.g); raw.WriteByte(p.b); raw.WriteByte(p.a);
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream();
            WriteBE(ihdr, (uint)width); WriteBE(ihdr, (uint)height);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            WriteChunk(png, "IHDR", ihdr.ToArray());
            WriteChunk(png, "IDAT", z.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        internal static bool Decode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (data == null || data.Length < 33 || data[0] != 137 || data[1] != 80) return false;
            int pos = 8, channels = 0;
            var idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int len = (int)ReadBE(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                if (type == "IHDR")
                {
                    width = (int)ReadBE(data, pos + 8);
                    height = (int)ReadBE(data, pos + 12);
                    if (data[pos + 16] != 8) return false;
                    channels = data[pos + 17] == 6 ? 4 : data[pos + 17] == 2 ? 3 : 0;
                    if (channels == 0) return false;
                }
                else if (type == "IDAT") idat.Write(data, pos + 8, len);
                else if (type == "IEND") break;
                pos += 12 + len;
            }
            var raw = new MemoryStream();
            idat.Position = 0;
            using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
            var bytes = raw.ToArray();
            int stride = width * channels;
            var prev = new byte[stride];
            pixels = new Color32[width * height];
            for (int row = 0; row < height; row++)
            {
                int start = row * (stride + 1);
                int filter = bytes[start];
                var line = new byte[stride];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? line[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    int x = bytes[start + 1 + i];
                    int v = filter switch
                    {
                        1 => x + a,
                        2 => x + b,
                        3 => x + (a + b) / 2,
                        4 => x + Paeth(a, b, c),
                        _ => x,
                    };
                    line[i] = (byte)v;
                }
                int y = height - 1 - row;
                for (int xi = 0; xi < width; xi++)
                {
                    int o = xi * channels;
                    pixels[y * width + xi] = new Color32(line[o], line[o + 1], line[o + 2], channels == 4 ? line[o + 3] : (byte)255);
                }
                prev = line;
            }
            return true;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }
    }
}

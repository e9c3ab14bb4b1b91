// Stand-in for the Unity engine (UnityEngine): rendering is not rebuilt. Textures keep their pixels in
// memory (images decoded and encoded with StbImageSharp/StbImageWriteSharp), a render leaves a blank
// image, cameras project by a pinhole model; plus meshes, renderers, Animator and box-only raycasts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    /// <summary>
    /// Keeps textures, materials, meshes and camera settings as plain in-memory data: a texture
    /// holds a lazily allocated Color array that ReadPixels, Blit, LoadImage and the encoders read
    /// and write, rendering calls leave it blank, and Physics.Raycast tests a ray against each live
    /// BoxCollider after moving the ray into the box's space.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader name it cannot find; this always returns a new Shader
        /// with that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static void WarmupAllShaders() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureScale { get; set; } = new Vector2(1, 1);

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public void SetTexture(string name, Texture texture) { m_Textures[name] = texture; }
        public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }
        public void SetTextureOffset(string name, Vector2 offset) { m_Offsets[name] = offset; }
        public Vector2 GetTextureOffset(string name) { Vector2 o; return m_Offsets.TryGetValue(name, out o) ? o : Vector2.zero; }
    }

    public class Texture : Object
    {
        static int s_NextId;
        readonly int m_NativeId = Interlocked.Increment(ref s_NextId);
        internal int m_Width, m_Height;
        internal Color[] m_Pixels;          // null while blank

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public int anisoLevel { get; set; } = 1;
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int GetNativeTextureID() { return m_NativeId; }
        internal Color[] Pixels { get { return m_Pixels ?? (m_Pixels = new Color[m_Width * m_Height]); } }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; private set; }
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
    }

    public class Texture2D : Texture
    {
        readonly bool m_MipChain;
        readonly List<Color[]> m_Mips = new List<Color[]>();    // levels 1.. as the last Apply made them

        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            // The format is only recorded: pixels are always kept as float Colors, so formats such
            // as Alpha8 or RGB24 lose no channels or precision as they would in Unity.
            m_Width = width; m_Height = height; this.format = format; m_MipChain = mipmap;
        }

        public int mipmapCount { get { return m_MipChain ? 1 + (int)Math.Log(Math.Max(1, Math.Max(m_Width, m_Height)), 2) : 1; } }

        public Color[] GetPixels() { return GetPixels(0); }
        public Color[] GetPixels(int miplevel)
        {
            if (miplevel < 0 || miplevel >= mipmapCount) throw new ArgumentException("Invalid mip level " + miplevel);
            if (miplevel == 0) return (Color[])Pixels.Clone();
            if (miplevel <= m_Mips.Count) return (Color[])m_Mips[miplevel - 1].Clone();
            return new Color[Math.Max(1, m_Width >> miplevel) * Math.Max(1, m_Height >> miplevel)];
        }
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != m_Width * m_Height) throw new ArgumentException("Texture2D.SetPixels: size of data is wrong");
            m_Pixels = (Color[])colors.Clone();
        }

        public void Apply() { Apply(true); }
        public void Apply(bool updateMipmaps)
        {
            if (!updateMipmaps || !m_MipChain) return;
            m_Mips.Clear();
            Color[] src = Pixels;
            for (int w = m_Width, h = m_Height; w > 1 || h > 1; )
            {
                int nw = Math.Max(1, w / 2), nh = Math.Max(1, h / 2);
                var dst = new Color[nw * nh];
                for (int y = 0; y < nh; y++)
                    for (int x = 0; x < nw; x++)
                    {
                        Color c = new Color(0, 0, 0, 0);
                        int n = 0;
                        for (int sy = 2 * y; sy < Math.Min(h, 2 * y + 2); sy++)
                            for (int sx = 2 * x; sx < Math.Min(w, 2 * x + 2); sx++, n++)
                            {
                                Color s = src[sy * w + sx];
                                c.r += s.r; c.g += s.g; c.b += s.b; c.a += s.a;
                            }
                        dst[y * nw + x] = new Color(c.r / n, c.g / n, c.b / n, c.a / n);
                    }
                m_Mips.Add(dst);
                src = dst; w = nw; h = nh;
            }
        }

        // From RenderTexture.active, or from the blank screen when that is null.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            int sw = rt != null ? rt.width : Screen.width, sh = rt != null ? rt.height : Screen.height;
            Color[] src = rt != null ? rt.m_Pixels : null, dst = Pixels;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx >= 0 && sy >= 0 && sx < sw && sy < sh && dx >= 0 && dy >= 0 && dx < m_Width && dy < m_Height)
                        dst[dy * m_Width + dx] = src == null ? new Color(0, 0, 0, 0) : src[sy * sw + sx];
                }
        }

        // Image rows run bottom to top in Unity, top to bottom in the files.
        public bool LoadImage(byte[] data)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            m_Width = img.Width; m_Height = img.Height;
            m_Pixels = new Color[m_Width * m_Height];
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    int s = ((m_Height - 1 - y) * m_Width + x) * 4;
                    m_Pixels[y * m_Width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            Apply();
            return true;
        }

        public byte[] EncodeToPNG() { return Encode((w, d, s) => w.WritePng(d, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s)); }
        public byte[] EncodeToJPG(int quality = 75) { return Encode((w, d, s) => w.WriteJpg(d, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s, quality)); }
        byte[] Encode(Action<ImageWriter, byte[], Stream> write)
        {
            var data = new byte[m_Width * m_Height * 4];
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = Pixels[y * m_Width + x];
                    int d = ((m_Height - 1 - y) * m_Width + x) * 4;
                    data[d] = c.r; data[d + 1] = c.g; data[d + 2] = c.b; data[d + 3] = c.a;
                }
            var stream = new MemoryStream();
            write(new ImageWriter(), data, stream);
            return stream.ToArray();
        }
    }

    public static class Graphics
    {
        // Copies the pixels, scaled to the destination; to the screen (dest null) nothing is drawn.
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (dest == null) return;
            if (source.m_Pixels == null) { dest.m_Pixels = null; return; }
            Color[] d = dest.Pixels;
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    d[y * dest.width + x] = source.m_Pixels[y * source.height / dest.height * source.width + x * source.width / dest.width];
        }
    }

    public class Renderer : Component
    {
        Material[] m_Materials;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// In Unity, reading material gives this renderer its own copy of the shared material; here
        /// the stored material itself is returned, so changes to it reach every renderer that
        /// shares it.
        /// </summary>
        public Material material { get { return materials[0]; } set { materials = new[] { value }; } }
        public Material[] materials
        {
            get { return m_Materials ?? (m_Materials = new[] { new Material(Shader.Find("Standard")) }); }
            set { m_Materials = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public int positionCount { get { return m_Positions.Length; } }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetVertexCount(int count) { Array.Resize(ref m_Positions, count); }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } }
    }

    public class Mesh : Object
    {
        int[][] m_Triangles = { new int[0] };
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public int subMeshCount
        {
            get { return m_Triangles.Length; }
            set { int n = m_Triangles.Length; Array.Resize(ref m_Triangles, value); for (; n < value; n++) m_Triangles[n] = new int[0]; }
        }
        /// <summary>
        /// Unity rejects triangle indices that point past the vertex array; this setter and
        /// SetTriangles store them unchecked.
        /// </summary>
        public int[] triangles { get { return m_Triangles.SelectMany(t => t).ToArray(); } set { m_Triangles = new[] { value }; } }
        public void SetTriangles(int[] triangles, int submesh) { m_Triangles[submesh] = triangles; }
        public int[] GetTriangles(int submesh) { return m_Triangles[submesh]; }
    }

    // Looks along its local +z; the main camera is the first enabled one tagged "MainCamera".
    public class Camera : Behaviour
    {
        public static Camera main { get { return Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); } }
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, depth;
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            depth = other.depth; cullingMask = other.cullingMask; targetTexture = other.targetTexture;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }

        // Nothing is drawn: the target is left blank.
        public void Render() { if (targetTexture != null) targetTexture.m_Pixels = null; }

        float Focal { get { return pixelHeight / 2f / (float)Math.Tan(fieldOfView * Math.PI / 360); } }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float k = Focal / l.z;
            return new Vector3(pixelWidth / 2f + l.x * k, pixelHeight / 2f + l.y * k, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float k = position.z / Focal;
            return transform.position + transform.rotation * new Vector3((position.x - pixelWidth / 2f) * k, (position.y - pixelHeight / 2f) * k, position.z);
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 o = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(o, o - transform.position);
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public void SetBool(string name, bool value) { m_Values[name] = value; }
        /// <summary>
        /// Unity resets a trigger once a transition consumes it and warns about parameters the
        /// controller does not declare; here any name is accepted and a trigger stays true until it
        /// is set again.
        /// </summary>
        public void SetTrigger(string name) { m_Values[name] = true; }
        public void SetInteger(string name, int value) { m_Values[name] = value; }
        public void SetFloat(string name, float value) { m_Values[name] = value; }
        public bool GetBool(string name) { object v; return m_Values.TryGetValue(name, out v) && (bool)v; }
        public int GetInteger(string name) { object v; return m_Values.TryGetValue(name, out v) ? (int)v : 0; }
        public float GetFloat(string name) { object v; return m_Values.TryGetValue(name, out v) ? (float)v : 0; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    /// <summary>
    /// Unlike Unity's, this Rigidbody has no mass, velocity or forces, and nothing ever moves it.
    /// </summary>
    public class Rigidbody : Component { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
        public int triangleIndex { get { return -1; } }
        public Vector3 barycentricCoordinate { get { return Vector3.zero; } }
        public Vector2 textureCoord { get { return Vector2.zero; } }
        public Vector2 textureCoord2 { get { return Vector2.zero; } }
        public Vector2 lightmapCoord { get { return Vector2.zero; } }
    }

    public static class Physics
    {
        // The nearest enabled BoxCollider of an active object that the ray enters (slab test in box space).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (var box in Engine.Live<BoxCollider>())
            {
                if (!box.enabled) continue;
                Transform t = box.transform;
                Vector3 o = t.InverseTransformPoint(ray.origin) - box.center, d = t.InverseTransformPoint(ray.origin + ray.direction) - box.center - o;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    float h = box.size[i] / 2;
                    if (Math.Abs(d[i]) < 1e-9f) { if (Math.Abs(o[i]) > h) far = -1; continue; }
                    float t1 = (-h - o[i]) / d[i], t2 = (h - o[i]) / d[i];
                    if (Math.Min(t1, t2) > near) { near = Math.Min(t1, t2); axis = i; }
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (axis < 0 || near < 0 || near > far || near >= best) continue;
                best = near;
                var n = new Vector3(axis == 0 ? 1 : 0, axis == 1 ? 1 : 0, axis == 2 ? 1 : 0) * (d[axis] > 0 ? -1 : 1);
                hitInfo = new RaycastHit { collider = box, point = ray.GetPoint(near), normal = (t.rotation * n).normalized, distance = near };
            }
            return hitInfo.collider != null;
        }
    }
}

// Stand-in for the Unity engine's cameras, screen and textures. Camera maths is real (projection,
// view matrix, viewport rays); Render() is a plain renderer that fills its target with the background
// colour. Texture2D keeps its pixels and encodes PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public static class Screen
    {
        /// <summary>
        /// Plain settable fields with fixed defaults, which Reset restores. Unity's Screen.width
        /// and height are read-only and report the actual display or window size.
        /// </summary>
        public static int width = 1920, height = 1080;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
        internal static void Reset() { width = 1920; height = 1080; orientation = ScreenOrientation.LandscapeLeft; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
        public int anisoLevel;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color32[width * height];
        }
        public bool Resize(int w, int h) { return Resize(w, h, format, false); }
        public bool Resize(int w, int h, TextureFormat f, bool mip) { width = w; height = h; format = f; pixels = new Color32[w * h]; return true; }
        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        /// <summary>
        /// Empty in this stub, since the pixel array is read directly. Unity uploads the changed
        /// pixels to the GPU here.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, false); }
        /// <summary>Copies from the active render texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    Color c = rt != null ? rt.Pixel(sx, sy) : Color.black;
                    SetPixel(destX + x, destY + y, c);
                }
        }
        public byte[] EncodeToPNG()
        {
            using (var ms = new MemoryStream())
            {
                ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                var hdr = new byte[13];
                BE(hdr, 0, (uint)width); BE(hdr, 4, (uint)height); hdr[8] = 8; hdr[9] = 6;
                Chunk(ms, "IHDR", hdr);
                var raw = new MemoryStream();
                for (int y = height - 1; y >= 0; y--)
                {
                    raw.WriteByte(0);
                    for (int x = 0; x < width; x++) { var p = pixels[y * width + x]; raw.WriteByte(p.r); raw.WriteByte(p.g); raw.WriteByte(p.b); raw.WriteByte(p.a); }
                }
                var z = new MemoryStream();
                using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
                Chunk(ms, "IDAT", z.ToArray());
                Chunk(ms, "IEND", new byte[0]);
                return ms.ToArray();
            }
        }
        static void BE(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4]; BE(len, 0, (uint)data.Length); s.Write(len, 0, 4);
            var td = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
            Array.Copy(data, 0, td, 4, data.Length);
            s.Write(td, 0, td.Length);
            uint crc = 0xffffffff;
            foreach (var b in td) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xedb88320 & (uint)-(int)(crc & 1)); }
            var c = new byte[4]; BE(c, 0, ~crc); s.Write(c, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        Color fill = Color.black;
        public int depth;
        public RenderTextureFormat format;
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
        public bool Create() { return true; }
        public void Release() { }
        /// <summary>
        /// Each call allocates a new texture, and ReleaseTemporary does nothing. Unity reuses
        /// pooled textures of a matching description and returns them to the pool on release.
        /// </summary>
        public static RenderTexture GetTemporary(int w, int h) { return new RenderTexture(w, h, 0); }
        public static RenderTexture GetTemporary(int w, int h, int depth) { return new RenderTexture(w, h, depth); }
        public static RenderTexture GetTemporary(int w, int h, int depth, RenderTextureFormat f) { return new RenderTexture(w, h, depth, f); }
        public static RenderTexture GetTemporary(int w, int h, int depth, RenderTextureFormat f, RenderTextureReadWrite rw) { return new RenderTexture(w, h, depth, f); }
        public static void ReleaseTemporary(RenderTexture t) { }
        internal void Fill(Color c) { fill = c; }
        internal Color Pixel(int x, int y) { return fill; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType(typeof(Camera))) if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
        float aspectValue = -1;
        public bool orthographic;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0, 0, 1, 1);
        public int RenderCount { get; private set; }
        public float aspect { get { return aspectValue > 0 ? aspectValue : (float)pixelWidth / pixelHeight; } set { aspectValue = value; } }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        Matrix4x4? customProjection;
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (customProjection.HasValue) return customProjection.Value;
                if (orthographic) { float h = orthographicSize, w = h * aspect; return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane); }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set { customProjection = value; }
        }
        /// <summary>View space is right-handed with the camera looking down -z, as in Unity.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.worldToLocalMatrix; }
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var v = worldToCameraMatrix.MultiplyPoint3x4(p);
            var c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1);
            return new Vector3((c.x / c.w + 1) / 2, (c.y / c.w + 1) / 2, -v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Ray ViewportPointToRay(Vector3 p)
        {
            var inv = (projectionMatrix * worldToCameraMatrix).inverse;
            var near = inv.MultiplyPoint(new Vector3(p.x * 2 - 1, p.y * 2 - 1, -1));
            var far = inv.MultiplyPoint(new Vector3(p.x * 2 - 1, p.y * 2 - 1, 1));
            return new Ray(orthographic ? near : transform.position, far - near);
        }
        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(new Vector3(p.x / pixelWidth, p.y / pixelHeight, 0)); }
        /// <summary>A plain renderer: fills the target with the background colour; no shading.</summary>
        public void Render()
        {
            RenderCount++;
            if (targetTexture != null) targetTexture.Fill(backgroundColor);
        }
    }
}

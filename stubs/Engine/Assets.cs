// Stands in for Unity's assets (Texture2D, Sprite, Material, Shader, AudioClip, TextAsset, AnimationClip) and Resources.Load.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        internal int w = 2, h = 2;
        public Texture() { }
        public virtual int width { get { return w; } set { w = value; } }
        public virtual int height { get { return h; } set { h = value; } }
    }

    public sealed class Texture2D : Texture
    {
        static readonly byte[] TinyPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
        internal byte[] data;
        Color32[] pixels;
        Texture2D() { }
        public Texture2D(int width, int height) { w = width; h = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        // Keeps the bytes; a PNG's size is read from its header.
        public bool LoadImage(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return false;
            data = bytes;
            pixels = null;
            if (bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
            {
                w = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
                h = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
            }
            return true;
        }
        /// <summary>
        /// Returns the bytes last given to LoadImage, which may be JPEG, or a fixed one-pixel
        /// image; pixels set later are never encoded, unlike Unity, which encodes the current
        /// pixels.
        /// </summary>
        public byte[] EncodeToPNG() { return data ?? (byte[])TinyPng.Clone(); }
        /// <summary>
        /// Does nothing; Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }
        Color32[] Pixels() { return pixels != null && pixels.Length == w * h ? pixels : pixels = new Color32[w * h]; }
        public Color32[] GetPixels32() { return (Color32[])Pixels().Clone(); }
        public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); data = null; }
        public void SetPixels(Color[] colors) { SetPixels32(colors.Select(c => (Color32)c).ToArray()); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var p = Pixels();
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    if (x + i < w && y + j < h) r[j * blockWidth + i] = p[(y + j) * w + x + i];
            return r;
        }
        public bool Resize(int width, int height) { w = width; h = height; pixels = null; return true; }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(Texture2D tex) { return tex.EncodeToPNG(); }
    }

    public sealed class WebCamTexture : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader, unlike Unity, which returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Texture mainTexture;
        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public void SetFloat(string name, float value) { props[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { props[name + "_ST.offset"] = value; }
        public void SetTextureScale(string name, Vector2 value) { props[name + "_ST.scale"] = value; }
        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var p in mat.props) props[p.Key] = p.Value;
            mainTexture = mat.mainTexture;
        }
    }

    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Always 0 in this stub; Unity gives the clip's length in seconds.
        /// </summary>
        public float length { get { return 0f; } }
    }

    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
    }

    public sealed class AnimationClip : Object
    {
        public bool legacy { get; set; }
    }

    public sealed class AssetBundleManifest : Object
    {
        public Hash128 GetAssetBundleHash(string assetBundleName) { return new Hash128(assetBundleName); }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly Type[] Art = { typeof(Texture2D), typeof(Texture), typeof(Sprite), typeof(Material), typeof(AudioClip), typeof(Shader) };
        internal static void Clear() { cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        // A registered prefab; else a file under Host.ResourcesPath with that name (its extension gives the type);
        // else a blank art placeholder (a Texture2D when no type is asked).
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/');
            if (type.IsAssignableFrom(typeof(GameObject)) && Runtime.Template(path) is GameObject g) return g;
            if (cache.TryGetValue((path, type), out var hit) && hit) return hit;
            var a = FromFile(path, type);
            var t = type == typeof(Object) || type == typeof(Texture) ? typeof(Texture2D) : type;
            // A missing art asset becomes a blank placeholder named after the path, where Unity's
            // Resources.Load returns null.
            if (a == null && Art.Contains(t))
            {
                a = t == typeof(Sprite) ? Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f)) : (Object)Activator.CreateInstance(t, true);
                a.name = Path.GetFileName(path);
            }
            if (a != null) cache[(path, type)] = a;
            return a;
        }
        static Object FromFile(string path, Type type)
        {
            var root = EngineHost.Host.ResourcesPath;
            var dir = root == null ? null : Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            if (dir == null || !Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta"));
            if (file == null) return null;
            var bytes = File.ReadAllBytes(file);
            Object a;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png": case ".jpg": case ".jpeg":
                    var tex = new Texture2D(2, 2);
                    tex.LoadImage(bytes);
                    a = type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
                    break;
                case ".mat": a = new Material((Shader)null); break;
                case ".shader": a = new Shader(); break;
                case ".wav": case ".mp3": case ".ogg": a = new AudioClip(); break;
                default: a = new TextAsset { data = bytes }; break;
            }
            a.name = Path.GetFileName(path);
            return type.IsInstanceOfType(a) ? a : null;
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // The asset is loaded synchronously, and the request is already done when it is
            // returned.
            return new ResourceRequest { loaded = Load(path, typeof(T)), isDone = true, progress = 1f };
        }
        /// <summary>
        /// Frees nothing and is already complete.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
    }
}

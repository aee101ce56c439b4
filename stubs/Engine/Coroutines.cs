// Stands in for Unity's yield instructions, Coroutine, AsyncOperation, ResourceRequest, WWW (graph.facebook.com goes to the Facebook stand-in) and WWWForm.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int kind, frame;
        internal float until;
        internal object on;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset { get { return loaded; } }
    }

    public sealed class WWWForm { }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly System.Threading.Tasks.Task<byte[]> task;
        string err;

        public WWW(string url)
        {
            this.url = url;
            if (url != null && url.StartsWith("file://")) task = System.Threading.Tasks.Task.Run(() => File.ReadAllBytes(new Uri(url).LocalPath));
            else if (url != null && url.StartsWith("https://graph.facebook.com/")) task = System.Threading.Tasks.Task.Run(() => Facebook.Unity.FB.Graph(new Uri(url)));
            else if (url != null && (url.StartsWith("http://") || url.StartsWith("https://"))) task = Fetch(url);
            else task = System.Threading.Tasks.Task.FromException<byte[]>(new Exception("<url> malformed"));
        }
        async System.Threading.Tasks.Task<byte[]> Fetch(string u)
        {
            using (var r = await http.GetAsync(u))
            {
                if (!r.IsSuccessStatusCode) throw new Exception((int)r.StatusCode + " " + r.ReasonPhrase);
                return await r.Content.ReadAsByteArrayAsync();
            }
        }
        byte[] Result()
        {
            try { return task.GetAwaiter().GetResult(); }
            catch (Exception e) { err = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + url : e.Message; return new byte[0]; }
        }

        public string url { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        /// <summary>
        /// Progress is only 0 until the task completes and 1 after it, with nothing in between,
        /// unlike Unity, which reports the fraction downloaded so far.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { Result(); return err; } }
        public byte[] bytes { get { return Result(); } }
        public string text { get { return Encoding.UTF8.GetString(Result()); } }
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(Result()); return t; } }
        /// <summary>
        /// This gives the same readable texture as texture, whereas in Unity the texture it returns
        /// cannot be read from script.
        /// </summary>
        public Texture2D textureNonReadable { get { return texture; } }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(Result()); }
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
        /// <summary>
        /// Dispose does nothing here, so a download that is still running carries on, unlike Unity,
        /// which aborts it.
        /// </summary>
        public void Dispose() { }
    }
}

// Stands in for the Unity engine: Resources, assets (blank placeholders for art), WWW, yield instructions, and the
// engine components that keep what they are told and draw or play nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StandIn;

namespace UnityEngine
{
    /// <summary>Loads from the folder Resources/: a view (.prefab) as a GameObject, a text file as a TextAsset,
    /// any other asset type as a blank placeholder; null when a view or text is missing, as callers check.</summary>
    public static partial class Resources
    {
        static readonly string[] _textExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml" };
        static readonly Dictionary<string, GameObject> _views = new Dictionary<string, GameObject>();

        public static Object Load(string path) { return Load(path, null); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(ProjectFolder.Resources, path);
            bool any = type == null || type == typeof(Object);
            if (any || type == typeof(GameObject))
            {
                GameObject view;
                if (_views.TryGetValue(path, out view)) return view;
                if (File.Exists(file + ".prefab")) return _views[path] = View.Build(path);
                if (type == typeof(GameObject)) return null;
            }
            if (any || type == typeof(TextAsset))
            {
                string text = _textExtensions.Select(e => file + e).FirstOrDefault(File.Exists);
                if (text != null) return new TextAsset(File.ReadAllBytes(text)) { name = Path.GetFileName(path) };
                return null;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Load(path, typeof(GameObject)) as GameObject;
                return go == null ? null : go.GetComponent(type);
            }
            Object blank = (Object)Activator.CreateInstance(type, true);
            blank.name = Path.GetFileName(path);
            return blank;
        }

        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
    }

    public partial class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text { get { return new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); } }
    }

    public partial class Texture : Object
    {
        public int width = 1, height = 1;
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public partial class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height) { }
        /// <summary>Keeps the encoded image's bytes; a PNG's size is read from its header.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return data != null && data.Length > 0;
        }
    }

    public partial class AudioClip : Object { }
    public partial class Shader : Object { }
    public partial class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public void SetColor(string property, Color value) { color = value; }
        public void SetFloat(string property, float value) { }
        public void SetTexture(string property, Texture value) { mainTexture = value; }
    }
    public partial class Sprite : Object { }

    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A web request run on the thread pool; file:// URLs are read from disk. isDone once answered.</summary>
    public partial class WWW : IDisposable
    {
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task _task;
        byte[] _bytes;
        public string url { get; private set; }
        public string error { get; private set; }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            // a local file is read at once, so that runs repeat; the network answers when it does
            if (url.StartsWith("file://")) { _task = Task.CompletedTask; ReadFile(); return; }
            _task = Task.Run(async () =>
            {
                try
                {
                    var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                    if (postData != null) request.Content = new ByteArrayContent(postData);
                    if (headers != null)
                        foreach (var h in headers)
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    HttpResponseMessage response = await _client.SendAsync(request);
                    _bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; _bytes = new byte[0]; }
            });
        }

        void ReadFile()
        {
            try { _bytes = File.ReadAllBytes(new Uri(url).LocalPath); }
            catch (Exception e) { error = e.Message; _bytes = new byte[0]; }
        }

        /// <summary>A request still running gets up to a frame's length of real time to finish, as it would on a
        /// device, so that a local answer comes in the same frame in every run.</summary>
        public bool isDone { get { return _task.IsCompleted || _task.Wait(TimeSpan.FromSeconds(Engine.FrameTime)); } }
        public byte[] bytes { get { return isDone ? _bytes ?? new byte[0] : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
        public void Dispose() { }
    }

    public partial class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }
    public partial class MeshRenderer : Renderer { }
    public partial class SkinnedMeshRenderer : Renderer { }
    public partial class Collider : Component { public bool enabled = true; }

    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        /// <summary>A plain perspective mapping of the screen onto the plane at the given depth, centred on the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = 2f * p.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), w = h * aspect;
            return transform.position + new Vector3((p.x / Screen.width - 0.5f) * w, (p.y / Screen.height - 0.5f) * h, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 d = p - transform.position;
            float h = 2f * d.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), w = h * aspect;
            return d.z <= 0f ? Vector3.zero : new Vector3((d.x / w + 0.5f) * Screen.width, (d.y / h + 0.5f) * Screen.height, d.z);
        }
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void PlayDelayed(float delay) { Play(); }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    /// <summary>Keeps the parameters it is set; no animation plays. The clips' animation events are kept as
    /// clipEvents (a view sets them): the clip a trigger starts calls its function that many seconds later, sent to
    /// the animated object and up through its parents, as the prefab passes it on to the screen that handles it.</summary>
    public partial class Animator : Behaviour
    {
        [Serializable] public class ClipEvent { public string trigger = ""; public float time; public string function = ""; }
        public ClipEvent[] clipEvents = new ClipEvent[0];
        readonly List<KeyValuePair<float, string>> _due = new List<KeyValuePair<float, string>>();
        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        public float speed = 1f;
        public void SetTrigger(string name)
        {
            _parameters[name] = true;
            foreach (ClipEvent e in clipEvents)
                if (e.trigger == name)
                {
                    _due.Add(new KeyValuePair<float, string>(Time.time + e.time, e.function));
                    StandIn.Engine.AddInvoke(this, "FireClipEvents", e.time);
                }
        }
        void FireClipEvents()
        {
            foreach (var e in _due.Where(e => Time.time >= e.Key - 1e-4f).ToList())
            {
                _due.Remove(e);
                gameObject.SendMessageUpwards(e.Value, SendMessageOptions.DontRequireReceiver);
            }
        }
        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public void SetInteger(string name, int value) { _parameters[name] = value; }
    }

    /// <summary>Keeps its play state; emits nothing.</summary>
    public partial class ParticleSystem : Component
    {
        public float duration = 1f;
        public float startLifetime = 1f;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; _started = Time.time; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
        public bool IsAlive(bool withChildren) { return isPlaying && Time.time - _started < duration + startLifetime; }
        float _started;
    }
}

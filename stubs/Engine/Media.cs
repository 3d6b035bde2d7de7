// Stand-in for what a phone's screen and speaker would do (UnityEngine): audio that prints what
// it plays, camera, fog, renderers with their own material, line renderer, animator, textures and
// WWW downloads. Written from what the game's scripts call; nothing is drawn or heard.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            Debug.Log("audio: play " + clip?.name + (loop ? " (loop)" : "") + " volume " + volume);
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            lastOneShot = oneShot;
            Debug.Log("audio: one shot " + oneShot.name);
        }
    }

    public class Camera : Behaviour
    {
        public float farClipPlane { get; set; } = 1000f;
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material own;

        /// <summary>This renderer's own material, made on first use.</summary>
        public Material material
        {
            get { return own ??= new Material(); }
            set { own = value; }
        }

        internal override void Cloned()
        {
            if (own is not null) own = new Material { color = own.color };
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            points[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return points[index];
        }

        internal override void Cloned()
        {
            base.Cloned();
            points = (Vector3[])points.Clone();
        }
    }

    public class Animator : Behaviour
    {
        public string lastTrigger { get; private set; }

        public void SetTrigger(string name)
        {
            lastTrigger = name;
        }
    }

    public class Texture : Object
    {
    }

    /// <summary>Holds the bytes it was made from.</summary>
    public class Texture2D : Texture
    {
        readonly byte[] data;

        public Texture2D(byte[] data)
        {
            this.data = data;
        }

        public byte[] EncodeToPNG()
        {
            return data;
        }
    }

    public class Sprite : Object
    {
    }

    /// <summary>
    /// Reads a plain path or a file:// URL from disk, and an http(s) URL through HttpClient; the
    /// request is finished when the constructor returns. error is null on success.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone => true;

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    bytes = http.GetByteArrayAsync(url).GetAwaiter().GetResult();
                }
                else
                {
                    bytes = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public Texture2D texture => bytes == null ? null : new Texture2D(bytes);

        public void Dispose()
        {
        }
    }
}

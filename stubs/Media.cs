// Stand-in for the Unity engine's audio, particles, trails and sprites (UnityEngine): they keep their state and play
// nothing; no sound device, no renderer.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = lengthSamples / (float)frequency };
    }

    public class AudioSource : Component
    {
        float end;
        bool playing;
        public AudioClip clip;
        public bool playOnAwake = true, mute, loop;
        public float volume = 1, pitch = 1;
        public bool isPlaying => playing && clip && (loop || Time.time < end);

        public void Play()
        {
            playing = true;
            // The end time ignores pitch here. In Unity, a clip played at pitch 2 finishes in half
            // its length.
            end = Time.time + (clip ? clip.length : 0);
        }

        public void Stop() => playing = false;

        /// <summary>
        /// This body is empty, so nothing plays and no state changes. Unity plays the clip once,
        /// alongside the source's own clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class ParticleSystem : Component
    {
        MinMaxCurve speed, rate;
        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule { system = this };
        public EmissionModule emission => new EmissionModule { system = this };
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public struct MainModule
        {
            internal ParticleSystem system;
            public MinMaxCurve startSpeed { get => system.speed; set => system.speed = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public MinMaxCurve rateOverTime { get => system.rate; set => system.rate = value; }
        }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) : this(constant, constant) { }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
        }
    }

    public class TrailRenderer : Component
    {
        public bool enabled = true;
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect textureRect;
        public Vector4 border;
    }

    public class Texture2D : Object
    {
        readonly Color[] pixels;
        public readonly int width, height;
        public bool isReadable = true;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;

        public Color GetPixel(int x, int y)
        {
            if (!isReadable) throw new UnityException("Texture '" + name + "' is not readable");
            // Out-of-range coordinates are always clamped here; Unity clamps or repeats them
            // according to the texture's wrap mode.
            return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }
    }
}

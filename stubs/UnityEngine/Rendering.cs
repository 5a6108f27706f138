// Stand-in for Unity's rendering: the screen, cameras (an orthographic mapping between screen
// and world, and rendering that draws nothing), textures, render textures, sprites, shaders and
// materials (a material keeps the floats and textures set on it), particle systems and audio
// clips. Plain holders of what the code sets and reads back; a test can count the textures that
// were made and not destroyed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here, while in Unity these give the current screen or window size.
        /// </summary>
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;
    }

    public partial class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        // The enabled camera tagged MainCamera.
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.tag == "MainCamera");

        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray();

        /// <summary>
        /// Draws nothing here, unlike Unity, where Render draws the camera's view into its target.
        /// </summary>
        public void Render() { }

        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        /// <summary>
        /// Maps as an unrotated orthographic camera would, whatever this camera's rotation. Unity's
        /// mapping follows the camera's projection and rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(
            transform.position.x + (p.x - Screen.width / 2f) * UnitsPerPixel,
            transform.position.y + (p.y - Screen.height / 2f) * UnitsPerPixel,
            transform.position.z + p.z);

        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(
            (p.x - transform.position.x) / UnitsPerPixel + Screen.width / 2f,
            (p.y - transform.position.y) / UnitsPerPixel + Screen.height / 2f,
            p.z - transform.position.z);

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(p), new Vector3(0, 0, 1));
    }

    public partial class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public enum TextureFormat { RGBA32 = 4 }

    public partial class Texture2D : Texture
    {
        // The textures made and not destroyed, which a test counts.
        static readonly List<Texture2D> made = new List<Texture2D>();

        public static Texture2D blackTexture { get; } = new Texture2D(4, 4) { name = "black" };

        public static int LiveCount
        {
            get { lock (made) { made.RemoveAll(t => t.destroyed); return made.Count; } }
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            lock (made) made.Add(this);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        // Nothing is drawn, so nothing is read back: every pixel stays clear.
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public Color GetPixel(int x, int y) => new Color();
    }

    public partial class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static partial class Graphics
    {
        /// <summary>
        /// Copies nothing here, unlike Unity, which draws source into dest.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public partial class Sprite : Object
    {
        internal Sprite() { }
        public Texture2D texture { get; internal set; }
    }

    public partial class Shader : Object
    {
        /// <summary>
        /// Gives a new shader for any name, unlike Unity, which gives null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public partial class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
    }

    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }

    public partial class ParticleSystem : Component
    {
        ParticleSystemStopAction stopAction;

        public MainModule main => new MainModule { system = this };

        public partial struct MainModule
        {
            internal ParticleSystem system;

            public ParticleSystemStopAction stopAction => system.stopAction;
        }
    }

    public partial class AudioClip : Object
    {
        internal AudioClip() { }
        public float length { get; internal set; }
    }
}

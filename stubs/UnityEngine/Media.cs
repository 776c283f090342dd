// Plain stand-in of the Unity engine's animation, audio, camera, light, renderers, textures and
// immediate-mode GUI. Clips and textures are blank placeholders; GUI records what was drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum WrapMode { Default = 0, Loop = 2 }

    public class AnimationState
    {
        public float length;
        public float speed = 1f;
        public int layer;
        public WrapMode wrapMode;
    }

    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        // Stand-in for adding an imported clip: a named placeholder with a length.
        public void AddClip(string name, float length) => states[name] = new AnimationState { length = length };
        public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : null;

        /// <summary>
        /// Only reports whether a clip of that name was added, and nothing starts playing.
        /// CrossFade, Stop and Rewind have empty bodies, so no state, speed or time changes, unlike
        /// Unity, where these drive playback.
        /// </summary>
        public bool Play(string name, PlayMode mode = PlayMode.StopSameLayer) => states.ContainsKey(name);
        public void CrossFade(string name, float fadeLength = 0.3f) { }
        public void Stop() { }
        public void Rewind(string name) { }

        internal override void OnCloned() =>
            states = states.ToDictionary(p => p.Key, p => new AnimationState { length = p.Value.length, speed = p.Value.speed, layer = p.Value.layer, wrapMode = p.Value.wrapMode });
    }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        /// <summary>
        /// Play, PlayOneShot and PlayClipAtPoint have empty bodies here, so nothing is played or
        /// recorded.
        /// </summary>
        public void Play() { }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public class Light : Behaviour { }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] points = new Vector3[0];
        public void SetVertexCount(int count) => System.Array.Resize(ref points, count);
        public void SetPosition(int index, Vector3 position) => points[index] = position;
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class GUIStyle { }

    public class GUISkin : Object
    {
        public GUIStyle[] customStyles = new GUIStyle[0];
    }

    public static class GUI
    {
        public static GUISkin skin;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        // What each OnGUI drew this frame: text or texture name and rectangle after GUI.matrix.
        public static readonly List<string> drawn = new List<string>();

        public static void Label(Rect position, string text, GUIStyle style) => drawn.Add("label \"" + text + "\" " + Place(position));
        public static void DrawTexture(Rect position, Texture image) => drawn.Add("texture " + (image is null ? "null" : image.name) + " " + Place(position));

        static Rect Place(Rect r)
        {
            Vector3 a = matrix.MultiplyPoint(new Vector3(r.x, r.y, 0)), b = matrix.MultiplyPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
            return new Rect(System.Math.Min(a.x, b.x), System.Math.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
        }
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            Vector3 p = pivotPoint;
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.identity, Vector3.one) * Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(angle, Vector3.forward), Vector3.one)
                * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }
}

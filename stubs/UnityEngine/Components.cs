// Stands in for the Unity engine: built-in components (camera, renderers, colliders, animation, particles, audio, GUI) with plain values, no rendering/physics/audio.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            // With no enabled, active camera tagged MainCamera, a new one is created and returned,
            // where Unity returns null.
            get
            {
                foreach (var go in GameObject.all.ToArray())
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                var created = new GameObject("Main Camera") { tag = "MainCamera" };
                return created.AddComponent<Camera>();
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;

        // Orthographic projection onto the fixed-size Screen.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float aspect = (float)Screen.width / Screen.height;
            var local = new Vector3((p.x / Screen.width * 2f - 1f) * orthographicSize * aspect, (p.y / Screen.height * 2f - 1f) * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float aspect = (float)Screen.width / Screen.height;
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((local.x / (orthographicSize * aspect) + 1f) / 2f * Screen.width, (local.y / orthographicSize + 1f) / 2f * Screen.height, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.rotation * Vector3.forward); }
    }

    public class Renderer : Component
    {
        Material m_Shared;
        bool m_Instanced;

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Always false, where Unity reports whether a camera sees the renderer.
        /// </summary>
        public bool isVisible { get { return false; } }
        /// <summary>
        /// A zero-size box at the object's position; Unity gives the world bounds of what is drawn.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public Material sharedMaterial { get { return m_Shared; } set { m_Shared = value; m_Instanced = false; } }
        public Material material
        {
            get
            {
                if (!m_Instanced && m_Shared != null) { m_Shared = new Material(m_Shared); m_Instanced = true; }
                return m_Shared;
            }
            set { m_Shared = value; m_Instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Returns the shared mesh itself, so edits reach every user of it; Unity copies the shared
        /// mesh on first access and returns the copy.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public struct RaycastHit
    {
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider?.transform; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        /// <summary>
        /// Never hits, whatever the collider, unlike Unity's physics; hitInfo is left default.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
    }

    public class BoxCollider : Collider { }
    public class MeshCollider : Collider { }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
    }

    public struct LayerMask
    {
        static readonly string[] builtin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        /// <summary>
        /// Only built-in names are known: a user-defined layer name gives -1 here, where Unity
        /// gives its index.
        /// </summary>
        public static int NameToLayer(string layerName) { return Array.IndexOf(builtin, layerName); }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationState
    {
        public string name { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
    }

    // Clips have no length here: every animation ends as soon as it is played.
    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        public bool isPlaying { get { return false; } }

        public bool Play() { return clip != null; }
        public bool Play(string animation) { return false; }
        public void CrossFade(string animation) { }
        public void CrossFade(string animation, float fadeLength) { }
        public void Blend(string animation, float targetWeight, float fadeLength) { }
        public void Rewind() { }
        public void Stop() { }
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName) { }
        public void SetBool(string name, bool value) { }
        public void SetFloat(string name, float value) { }
        public void SetInteger(string name, int value) { }
        public void SetLayerWeight(int layerIndex, float weight) { }
        public void SetTrigger(string name) { }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
    }

    // A played system runs (without looping) until its duration has passed in Time.time.
    public class ParticleSystem : Component
    {
        float m_StopAt = float.NegativeInfinity;

        public float duration { get; set; } = 5f;
        public bool isPlaying { get { return Time.time < m_StopAt; } }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { m_StopAt = Time.time + duration; }
        public void Pause(bool withChildren) { m_StopAt = float.NegativeInfinity; }
    }

    public class GUIText : Behaviour
    {
        public string text { get; set; }
        public Material material { get; set; }
    }

    public static class GUILayout
    {
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static void BeginVertical() { }
        public static void EndVertical() { }
        /// <summary>
        /// Always false: nothing is drawn or clicked, whereas Unity returns true on the frame the
        /// button is clicked.
        /// </summary>
        public static bool Button(string text) { return false; }
        public static void Label(string text) { }
        public static void Space(float pixels) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
        protected PropertyAttribute() { }
    }

    // Java bridge: only on Android; the desktop player never reaches a Java VM, so calls answer nothing.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T Get<T>(string fieldName) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }
}

namespace UnityEngine.iOS
{
    public enum DeviceGeneration { Unknown = 0 }
}

namespace UnityEngine.SceneManagement { }

// Stands in for the Unity engine's objects and components; it is not the Unity engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        bool destroyed;

        /// <summary>Takes a GameObject out of the scene; from then on it equals null, as in the engine.</summary>
        public static void Destroy(Object obj)
        {
            // This takes effect at once and removes only this GameObject from the scene list: its
            // child objects stay in the scene, and a destroyed component stays in its GameObject's
            // component list. Unity waits until the end of the frame, destroys the children too
            // and removes the component.
            obj.destroyed = true;
            Engine.objects.Remove(obj as GameObject);
        }

        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        public static T[] FindObjectsOfType<T>() => Engine.objects.SelectMany(o => o.components).OfType<T>().ToArray();

        /// <summary>
        /// Copies the object with its children and components. Public fields are copied, and those that
        /// point at parts of the original point at the copy's parts; private fields start as in a new
        /// instance.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Transform copy = Clone(source, null, copies).transform;
            foreach (var pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    field.SetValue(pair.Value, CopyOf(field.GetValue(pair.Key), copies));
                }
            }
            copy.position = position;
            copy.rotation = rotation;
            return (T)copies[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            // The copy keeps the source's name, whereas Unity adds "(Clone)" to the name of the
            // copied root.
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            Transform from = source.transform, to = copy.transform;
            to.parent = parent;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            copies[source] = copy;
            copies[from] = to;
            foreach (Component part in source.components.Where(c => c != from))
            {
                copies[part] = copy.Add((Component)Activator.CreateInstance(part.GetType()));
            }
            foreach (Transform child in from.children)
            {
                Clone(child.gameObject, to, copies);
            }
            return copy;
        }

        static object CopyOf(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object part)
            {
                return copies.TryGetValue(part, out Object copy) ? copy : part;
            }
            if (value is Object[] parts)
            {
                var array = (Object[])parts.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = (Object)CopyOf(array[i], copies);
                }
                return array;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Add(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public bool CompareTag(string tag) => this.tag == tag;
        public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name);
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.Find(o => o.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Runs the routine up to its first yield at once; the frame loop resumes it.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Run(routine);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForFixedUpdate
    {
    }

    /// <summary>Position, rotation and scale relative to the parent; world values go through the parents.</summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>Keeps the world position and rotation.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Transform GetChild(int index) => children[index];

        /// <summary>Moves along the object's own rotated axes; scale does not count.</summary>
        public void Translate(Vector3 translation) => position += rotation * translation;

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent == null ? local : parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(localRotation) * ((parent == null ? point : parent.InverseTransformPoint(point)) - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }
    }

    /// <summary>Holds the parameters the scripts set; it plays no animation.</summary>
    public class Animator : Component
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object value) && (bool)value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object value) ? (float)value : 0;
    }

    /// <summary>Emits nothing; it only tells that it was played.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    /// <summary>Draws nothing; it holds the colour.</summary>
    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    /// <summary>Draws nothing.</summary>
    public class TrailRenderer : Component
    {
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Records what is drawn, a line a shape, in drawn.</summary>
    public static class Gizmos
    {
        public static readonly List<string> drawn = new List<string>();
        public static void DrawSphere(Vector3 center, float radius) => drawn.Add($"sphere {center} radius {radius}");
        public static void DrawLine(Vector3 from, Vector3 to) => drawn.Add($"line {from} {to}");
    }
}

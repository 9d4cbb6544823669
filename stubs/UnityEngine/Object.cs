// Plain stand-in for the Unity engine's objects (UnityEngine.Object, GameObject, components, Transform): not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name;

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Destroys at once, unlike Unity, which finishes destruction after the current update
        /// loop.
        /// </summary>
        public static void Destroy(Object obj) => obj.Kill();
        /// <summary>
        /// Casts to GameObject, so passing a component throws here, unlike Unity, which keeps that
        /// component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).dontDestroy = true;
        public static GameObject Instantiate(GameObject original) => Instantiate(original, original.transform.position, original.transform.rotation);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Clone(original, null, map);
            foreach (var c in map.Values.OfType<MonoBehaviour>())
            {
                Remap(c, map);
            }
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            if (copy.activeInHierarchy)
            {
                copy.Notify(true);
            }
            return copy;
        }

        static GameObject Clone(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(g.name) { tag = g.tag, layer = g.layer, activeSelf = g.activeSelf };
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = g.transform.localPosition;
            copy.transform.localRotation = g.transform.localRotation;
            copy.transform.localScale = g.transform.localScale;
            map[g] = copy;
            map[g.transform] = copy.transform;
            foreach (var c in g.components.Skip(1))
            {
                // Copies every field, including private and unserialized ones, unlike Unity, which
                // copies only serialized fields into the clone.
                var k = (Component)c.MemberwiseClone();
                k.gameObject = copy;
                copy.components.Add(k);
                map[c] = k;
                if (k is MonoBehaviour m)
                {
                    m.awoken = m.started = false;
                }
            }
            foreach (var t in g.transform.children)
            {
                Clone(t.gameObject, copy.transform, map);
            }
            return copy;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out var n))
                    {
                        f.SetValue(c, n);
                    }
                    else if (v is Array a)
                    {
                        var b = (Array)a.Clone();
                        for (int i = 0; i < b.Length; i++)
                        {
                            if (b.GetValue(i) is Object e && map.TryGetValue(e, out var m))
                            {
                                b.SetValue(m, i);
                            }
                        }
                        f.SetValue(c, b);
                    }
                }
            }
        }

        internal virtual void Kill() => destroyed = true;
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool dontDestroy;
        internal List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Accepts any tag string, unlike Unity, which throws for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (c is MonoBehaviour m && activeInHierarchy && !Engine.loading)
            {
                Engine.Enable(m);
            }
            return c;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() where T : class => activeInHierarchy ? GetComponent<T>() ?? transform.children.Select(t => t.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null) : null;
        public T GetComponentInParent<T>() where T : class => GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy && !Engine.loading)
            {
                Notify(value);
            }
        }

        internal void Notify(bool on)
        {
            foreach (var m in components.OfType<MonoBehaviour>().ToArray())
            {
                if (on)
                {
                    Engine.Enable(m);
                    continue;
                }
                if (m.awoken && m.enabled)
                {
                    Engine.Send(m, "OnDisable");
                }
                Engine.Stop(m);
            }
            foreach (var t in transform.children.ToArray())
            {
                if (t.gameObject.activeSelf)
                {
                    t.gameObject.Notify(on);
                }
            }
        }

        internal override void Kill()
        {
            if (destroyed)
            {
                return;
            }
            if (activeInHierarchy)
            {
                Notify(false);
            }
            transform.SetParent(null, false);
            Drop();
        }

        void Drop()
        {
            foreach (var m in components.OfType<MonoBehaviour>().Where(m => m.awoken))
            {
                Engine.Send(m, "OnDestroy");
            }
            destroyed = true;
            foreach (var c in components)
            {
                c.destroyed = true;
            }
            foreach (var t in transform.children)
            {
                t.gameObject.Drop();
            }
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() where T : class => gameObject.GetComponentInParent<T>();

        internal override void Kill()
        {
            if (this is MonoBehaviour m && m.awoken && m.isActiveAndEnabled)
            {
                Engine.Send(m, "OnDisable");
            }
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                if (this is MonoBehaviour m && m.awoken && gameObject.activeInHierarchy)
                {
                    Engine.Send(m, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => on && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);
        public void StopAllCoroutines() => Engine.Stop(this);
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }

        public Vector3 position
        {
            // Ignores the parent's scale, unlike Unity, where a parent's scale also scales the
            // child's offset.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 InverseTransformVector(Vector3 vector) => Quaternion.Inverse(rotation) * vector;

        /// <summary>
        /// Ignores worldPositionStays and always keeps local values, unlike Unity, which with true
        /// adjusts them to keep the world pose.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class AudioListener : Behaviour
    {
    }
}

namespace UnityEngine.Audio
{
}

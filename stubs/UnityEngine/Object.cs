// A stand-in for the Unity engine: scene objects, components and behaviours, with the engine's
// lookups, cloning and coroutines. Only the members that src/ and the start call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps scene objects, components and coroutines for Engine, which runs Awake and Start for
    /// them on its next frame, unlike Unity, where Instantiate and AddComponent call Awake at once
    /// on an active object.
    /// </summary>
    public class Object
    {
        /// <summary>
        /// Components on active objects of the loaded scene, disabled ones included.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Clones the object with its children and components into the scene; references inside
        /// the copy point into the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = original.copyInto(copies, parent);
            copy.name = original.name + "(Clone)";
            foreach (Component component in copies.Values.OfType<Component>())
            {
                component.pointInto(copies);
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string name;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes in this stub; Unity also calls OnEnable or OnDisable at once,
            // and Awake on first activation.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The object itself first, then its children in order.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            // Inactive children are searched here too, unlike Unity's default, which skips
            // inactive objects.
            return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        internal GameObject copyInto(Dictionary<Object, Object> copies, Transform parent)
        {
            GameObject copy = new GameObject(name);
            copy.activeSelf = activeSelf;
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components)
            {
                Component clone = component.cloneTo(copy);
                copies[component] = clone;
                copy.components.Add(clone);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.copyInto(copies, copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component cloneTo(GameObject copy)
        {
            // Every field is copied shallowly here, so a list field is shared with the original,
            // while Unity gives the clone its own copies of serialized lists.
            Component clone = (Component)MemberwiseClone();
            clone.gameObject = copy;
            return clone;
        }

        internal void pointInto(Dictionary<Object, Object> copies)
        {
            for (System.Type type = GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(this) is Object original && copies.TryGetValue(original, out Object copy))
                    {
                        field.SetValue(this, copy);
                    }
                }
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        private List<Routine> routines = new List<Routine>();

        private class Routine
        {
            public IEnumerator body;
            public float since;
            public int frame;
        }

        /// <summary>
        /// Runs the routine up to its first yield at once; the engine steps it after each frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Routine started = new Routine { body = routine };
            routines.Add(started);
            step(started);
        }

        public void StopAllCoroutines()
        {
            routines.Clear();
        }

        private void step(Routine routine)
        {
            if (routine.body.MoveNext())
            {
                routine.since = Time.time;
                routine.frame = Time.frameCount;
            }
            else
            {
                routines.Remove(routine);
            }
        }

        /// <summary>
        /// yield return null waits for the next frame, WaitForSeconds for that much Time.time.
        /// </summary>
        internal void stepRoutines()
        {
            foreach (Routine routine in routines.ToArray())
            {
                // A yielded IEnumerator only waits one frame here, whereas Unity runs it as a
                // nested coroutine first.
                bool due = routine.body.Current is WaitForSeconds wait ? Time.time >= routine.since + wait.seconds : Time.frameCount > routine.frame;
                if (due && routines.Contains(routine))
                {
                    step(routine);
                }
            }
        }

        /// <summary>
        /// Calls a message such as Update by name, private or not. An exception is logged and the
        /// frame goes on, as in the engine.
        /// </summary>
        internal void send(string message)
        {
            try
            {
                GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        internal override Component cloneTo(GameObject copy)
        {
            MonoBehaviour clone = (MonoBehaviour)base.cloneTo(copy);
            clone.awoken = clone.started = false;
            clone.routines = new List<Routine>();
            return clone;
        }
    }

    /// <summary>
    /// The hierarchy here needs only translation: a world position is the parent's plus the local
    /// one, and rotation and scale are the object's own.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        /// <summary>
        /// Setting it keeps the world position.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }
    }
}

// Stand-in for Unity's object model (not the engine): objects, game objects, components and their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsInactive
    {
        Exclude,
        Include
    }

    public enum FindObjectsSortMode
    {
        None,
        InstanceID
    }

    public class Object
    {
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] private string _name = string.Empty;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed;
            bool bNull = b is null || b._destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o._destroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && _destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!(obj is null))
                EngineLoop.QueueDestroy(obj);
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Cloner.Instantiate(original, parent, worldPositionStays);

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
            => FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            return EngineLoop.AllGameObjects()
                .Where(go => findObjectsInactive == FindObjectsInactive.Include || go.activeInHierarchy)
                .SelectMany(go => go._components.OfType<T>())
                .ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = type.Name;
            return instance;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal Transform _transform;
        internal bool _activeSelf = true;
        private string _tag = "Untagged";

        public GameObject(string name, params Type[] components)
            : this(name, components.Contains(typeof(RectTransform)))
        {
            EngineLoop.Roots.Add(_transform);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                    AddComponent(type);
            }
        }

        /// <summary>Builds an object outside the hierarchy, with no messages, for the cloner.</summary>
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
        }

        public Transform transform => _transform;

        public string tag
        {
            get => _tag;
            set => _tag = value;
        }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => !_destroyed && _activeSelf &&
            (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => _tag == tag;

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            _activeSelf = value;
            Lifecycle.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (GetComponent(required.m_Type) == null)
                    AddComponent(required.m_Type);
            }

            if (type == typeof(RectTransform))
            {
                if (!(_transform is RectTransform))
                    _transform.ReplaceWith(new RectTransform());
                return _transform;
            }

            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = this;
            _components.Add(component);
            Lifecycle.Refresh(this, false);
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        public static GameObject FindWithTag(string tag)
            => EngineLoop.AllGameObjects().FirstOrDefault(go => go.activeInHierarchy && go._tag == tag);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;
        [NonSerialized] internal bool _awoken;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject._transform;

        public override string name
        {
            get => _gameObject.name;
            set => _gameObject.name = value;
        }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        [NonSerialized] internal bool _running;
        [NonSerialized] internal bool _started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (!(_gameObject is null))
                    Lifecycle.Refresh(_gameObject, false);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs at once up to the first yield, as in Unity.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            EngineLoop.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
                coroutine.Done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in EngineLoop.Coroutines.Where(c => c.Owner == this))
                coroutine.Done = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float Remaining;

        public WaitForSeconds(float seconds) => Remaining = seconds;
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal float Remaining;

        public WaitForSecondsRealtime(float seconds) => Remaining = seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        private readonly IEnumerator _routine;
        private object _waitingFor;
        private int _yieldFrame;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            _routine = routine;
        }

        /// <summary>Resumes the routine when what it waits for is over; called once a frame.</summary>
        internal void Tick()
        {
            if (Done || _yieldFrame == EngineLoop.FrameCount)
                return;

            switch (_waitingFor)
            {
                case WaitForSeconds wait:
                    wait.Remaining -= Time.deltaTime;
                    if (wait.Remaining > 0f)
                        return;
                    break;
                case WaitForSecondsRealtime wait:
                    wait.Remaining -= Time.unscaledDeltaTime;
                    if (wait.Remaining > 0f)
                        return;
                    break;
                case Coroutine inner when !inner.Done:
                    return;
            }

            Step();
        }

        internal void Step()
        {
            try
            {
                if (!_routine.MoveNext())
                {
                    Done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Done = true;
                EngineLoop.Report(e);
                return;
            }

            _waitingFor = _routine.Current;
            _yieldFrame = EngineLoop.FrameCount;
        }
    }

    /// <summary>Calls the messages (Awake, OnEnable, OnDisable, OnDestroy, ...) by name, whatever their access.</summary>
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Send(Component component, string message, params object[] args)
        {
            if (!Methods.TryGetValue((component.GetType(), message), out MethodInfo method))
            {
                for (Type type = component.GetType(); type != null && method == null; type = type.BaseType)
                {
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                Methods[(component.GetType(), message)] = method;
            }

            if (method == null)
                return;

            try
            {
                method.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                EngineLoop.Report(e.InnerException);
            }
        }

        /// <summary>Brings each component of the object (and, when deep, of its children) to the state its activity asks for.</summary>
        internal static void Refresh(GameObject go, bool deep = true)
        {
            if (go._destroyed || go._transform.Detached)
                return;

            foreach (Component component in go._components.ToArray())
            {
                bool active = go.activeInHierarchy;
                if (active && !component._awoken)
                {
                    component._awoken = true;
                    Send(component, "Awake");
                }

                if (!(component is Behaviour behaviour))
                    continue;

                bool run = go.activeInHierarchy && behaviour.enabled && !behaviour._destroyed;
                if (run && !behaviour._running)
                {
                    behaviour._running = true;
                    Send(behaviour, "OnEnable");
                }
                else if (!run && behaviour._running)
                {
                    behaviour._running = false;
                    Send(behaviour, "OnDisable");
                }

                if (!go.activeInHierarchy && behaviour is MonoBehaviour mono)
                    mono.StopAllCoroutines();
            }

            if (deep)
            {
                foreach (Transform child in go._transform._children.ToArray())
                    Refresh(child.gameObject);
            }
        }

        /// <summary>OnDisable, then OnDestroy, on the object and its children; then they are gone.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
                return;

            if (obj is GameObject go)
            {
                foreach (Transform child in go._transform._children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component component in go._components.ToArray())
                    DestroyNow(component);
                go._transform.Detach();
                go._destroyed = true;
            }
            else if (obj is Component component)
            {
                if (component is Behaviour behaviour && behaviour._running)
                {
                    behaviour._running = false;
                    Send(behaviour, "OnDisable");
                }
                if (component is MonoBehaviour mono)
                    mono.StopAllCoroutines();
                if (component._awoken)
                    Send(component, "OnDestroy");
                component._gameObject._components.Remove(component);
                component._destroyed = true;
            }
            else
            {
                obj._destroyed = true;
            }
        }
    }

    /// <summary>Instantiate: a deep copy of a hierarchy with its serialized fields, references inside it remapped.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            }

            copy.name = source.name + "(Clone)";
            copy._transform.SetParent(parent, worldPositionStays);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source._transform is RectTransform) { _activeSelf = source._activeSelf, tag = source.tag };
            map[source] = copy;
            foreach (Component component in source._components)
            {
                if (component is Transform)
                {
                    map[component] = copy._transform;
                    continue;
                }

                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone._gameObject = copy;
                copy._components.Add(clone);
                map[component] = clone;
            }

            foreach (Transform child in source._transform._children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy._transform._parent = copy._transform;
                copy._transform._children.Add(childCopy._transform);
            }

            return copy;
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsNotSerialized || field.IsInitOnly)
                return false;
            return field.IsPublic || field.IsDefined(typeof(SerializeField)) || field.DeclaringType.Assembly == typeof(Object).Assembly;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                        field.SetValue(target, CopyValue(field.GetValue(source), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object copy) ? copy : obj;
                case string _:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        newList.Add(CopyValue(item, map));
                    return newList;
            }

            Type type = value.GetType();
            if (!type.IsSerializable || type.IsPrimitive || type.IsEnum)
                return value;

            object clone = type.IsValueType ? value : Activator.CreateInstance(type, true);
            CopyFields(value, clone, map);
            return clone;
        }
    }
}

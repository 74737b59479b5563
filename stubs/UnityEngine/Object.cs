// Stand-in for the UnityEngine engine's Object base class: identity, Instantiate (deep copy), Destroy, Find (not the engine itself).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Object
    {
        internal bool destroyed;
        string objName = "";

        public virtual string name { get => objName; set => objName = value; }

        internal static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!Dead(obj)) EngineLoop.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation);

        static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // A shallow copy, so lists and other reference fields stay shared with the
                // original, unlike Unity, which copies the serialized fields of an instantiated
                // asset.
                Object o = (Object)original.MemberwiseClone();
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject go = CloneTree(src, null, map);
            foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
            {
                if (kv.Key is Transform || !(kv.Key is Component c)) continue;
                if (c is Behaviour b) ((Behaviour)kv.Value).enabled = b.enabled;
                CopyFields(c, kv.Value, c.GetType(), map);
            }
            go.name = src.name + "(Clone)";
            go.transform.position = pos ?? src.transform.position;
            go.transform.rotation = rot ?? src.transform.rotation;
            GameObject.Activate(go);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            go.active = src.active;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLayout(src.transform);
            if (parent != null) { go.transform.parentT = parent; parent.children.Add(go.transform); }
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)CreateRaw(c.GetType());
                go.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        internal static object CreateRaw(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static readonly Assembly Engine = typeof(Object).Assembly;

        // Plain classes of the engine stand-in (events and the like) are copied whole, as the engine serializes them.
        static bool EngineData(Type t) => t.Assembly == Engine && t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

        static bool OwnData(Type t) => EngineData(t) || (t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
            && (t.Namespace == null || !t.Namespace.StartsWith("System")));

        // Field types the engine serializes (and so copies on Instantiate).
        static bool Serialized(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || OwnData(t);
        }

        // Game classes: public or [SerializeField] fields of serializable types; engine stand-in classes: every field.
        static void CopyFields(object s, object d, Type t, Dictionary<object, object> map)
        {
            for (; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == Engine;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serialized(f.FieldType)))
                        f.SetValue(d, CopyValue(f.GetValue(s), map));
            }
        }

        // A listener bound to a method of an object inside the copy is bound to its counterpart, as the engine does with persistent listeners.
        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate one in d.GetInvocationList())
                result = Delegate.Combine(result, one.Target is Object o && map.TryGetValue(o, out object m)
                    ? Delegate.CreateDelegate(one.GetType(), m, one.Method) : one);
            return result;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null field of a [Serializable] game class stays null in the copy, whereas Unity's
            // serialization fills such a field with a new instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (v is Delegate del) return Rebind(del, map);
            if (t.IsValueType || v is string) return v;
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = r;
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                map[v] = r;
                foreach (object x in (IList)v) r.Add(CopyValue(x, map));
                return r;
            }
            if (!OwnData(t)) return v;
            object copy = CreateRaw(t);
            map[v] = copy;
            CopyFields(v, copy, t, map);
            return copy;
        }
    }

    public partial class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Array.ConvertAll(FindObjectsOfTypeAll(typeof(T)), o => (T)o);

        // Live objects of that type, inactive ones too, in creation order.
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            // Only game objects made through this stub and their components are found, unlike
            // Unity, which also returns loaded assets such as prefabs and materials.
            var list = new List<Object>();
            foreach (GameObject go in EngineLoop.objects)
            {
                if (go.destroyed) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }
    }
}

// Stand-in for Unity's Object.Instantiate copying: a deep copy of a hierarchy and its components' fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly HashSet<Type> s_Handled = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject) };

        sealed class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original is null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(new RefEq());
            var srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo == null)
            {
                // A lone asset with no GameObject is copied with engine set, so private fields
                // without SerializeField are copied too; Unity copies only serialized fields and
                // leaves the rest at their defaults.
                var copy = (Object)CloneInstance(original, map, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var src = srcGo.transform;
            var clone = CopyTree(srcGo, map);
            foreach (var kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map, Engine(sc.GetType()));
            clone.name = srcGo.name + "(Clone)";
            var tr = clone.transform;
            RegisterTree(clone);
            clone.SetSceneRecursive(parent != null ? parent.m_GameObject.m_Scene : Runtime.ActiveScene);
            if (parent != null)
            {
                tr.m_Parent = parent;
                parent.m_Children.Add(tr);
            }
            if (pos != null) { tr.position = pos.Value; tr.rotation = rot.Value; }
            else if (parent != null ? worldStays : src.m_Parent != null && !(tr is RectTransform))
            {
                tr.rotation = src.rotation;
                var ps = parent != null ? parent.lossyScale : Vector3.one; var ws = src.lossyScale;
                tr.m_LocalScale = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
                tr.position = src.position;
            }
            if (clone.activeInHierarchy) Runtime.Activate(clone);
            return (Object)map[original];
        }

        static void RegisterTree(GameObject go)
        {
            Runtime.Register(go);
            foreach (var c in go.m_Components) Runtime.Register(c);
            foreach (var ch in go.transform.m_Children) RegisterTree(ch.m_GameObject);
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var st = src.transform;
            var go = new GameObject(src.name, st is RectTransform, true) { m_ActiveSelf = src.m_ActiveSelf, layer = src.layer, tag = src.tag, hideFlags = src.hideFlags };
            go.m_IsAsset = false;
            var t = go.transform;
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform sr && t is RectTransform r)
            {
                r.m_AnchorMin = sr.m_AnchorMin; r.m_AnchorMax = sr.m_AnchorMax; r.m_AnchoredPosition = sr.m_AnchoredPosition;
                r.m_SizeDelta = sr.m_SizeDelta; r.m_Pivot = sr.m_Pivot;
            }
            map[src] = go;
            map[st] = t;
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)nc).m_EnabledFlag = b.m_EnabledFlag;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in st.m_Children)
            {
                var cg = CopyTree(ch.m_GameObject, map);
                cg.transform.m_Parent = t;
                t.m_Children.Add(cg.transform);
            }
            return go;
        }

        static bool Engine(Type t) => t.Assembly == s_Engine;

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool all)
        {
            for (var t = src.GetType(); t != null && t != typeof(object) && !s_Handled.Contains(t); t = t.BaseType)
            {
                bool engine = all || Engine(t);
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))) continue;
                    f.SetValue(dst, MapValue(f.GetValue(src), map, engine));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (Engine(t)) return !t.IsInterface;
            return !t.IsInterface && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false);
        }
        static bool Element(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(t);

        static object MapValue(object v, Dictionary<object, object> map, bool engine)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate || v is Type || v is MemberInfo) return v;
            // The map keeps one copy per source object, so shared references and cycles survive
            // and a null stays null; Unity's serializer copies plain serializable classes inline,
            // giving each reference its own copy and a null field an empty instance.
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                if (!typeof(Delegate).IsAssignableFrom(t.GetElementType()))
                    for (int i = 0; i < a.Length; i++) na.SetValue(MapValue(a.GetValue(i), map, engine), i);
                return na;
            }
            bool system = (t.Namespace ?? "").StartsWith("System");
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                if (!typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0]))
                    foreach (var e in (IList)v) nl.Add(MapValue(e, map, engine));
                return nl;
            }
            if (engine && system && v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in d) nd[MapValue(e.Key, map, engine)] = MapValue(e.Value, map, engine);
                return nd;
            }
            if (system || !(Engine(t) || t.IsDefined(typeof(SerializableAttribute), false))) return v;
            return CloneInstance(v, map, engine);
        }

        static object CloneInstance(object v, Dictionary<object, object> map, bool engine)
        {
            var t = v.GetType();
            object copy;
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                copy = Activator.CreateInstance(t, true);
            else
            {
                copy = RuntimeHelpers.GetUninitializedObject(t);
                if (copy is Object uo) uo.NewId();
            }
            map[v] = copy;
            for (var bt = t; bt != null && bt != typeof(object) && bt != typeof(Object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(Fields))
                {
                    if (f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    bool all = engine || Engine(bt);
                    if (!all && !((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))) continue;
                    f.SetValue(copy, MapValue(f.GetValue(v), map, all));
                }
            return copy;
        }
    }
}

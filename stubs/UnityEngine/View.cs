// Stand-in support: builds the game's prefabs from their views, plain JSON files Resources/<load path>.prefab:
// { "name", "active", "tag", "layer", "position": [x,y,z], "components": { "Type": { "field": value } },
//   "children": [ ... ] }. A value for an object field is a path from the view's root ("." is the root) or
// "res:<load path>"; inspector fields left unset get what the engine would give them (see FillInspectorDefaults).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class View
    {
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        internal static GameObject Build(string path)
        {
            string file = Path.Combine(ProjectFolder.Resources, path + ".prefab");
            JsonData node = JsonMapper.ToObject(File.ReadAllText(file));
            var pending = new List<KeyValuePair<Component, JsonData>>();
            GameObject root = BuildNode(node, Path.GetFileName(path), pending, path);
            root._isAsset = true;
            foreach (var p in pending)
            {
                if (p.Value != null)
                    foreach (string key in p.Value.Keys)
                        Assign(p.Key, key, p.Value[key], root.transform, path);
                FillInspectorDefaults(p.Key);
            }
            return root;
        }

        static GameObject BuildNode(JsonData node, string name, List<KeyValuePair<Component, JsonData>> pending, string path)
        {
            GameObject go = new GameObject(Has(node, "name") ? (string)node["name"] : name, false);
            if (Has(node, "active")) go._activeSelf = (bool)node["active"];
            if (Has(node, "tag")) go.tag = (string)node["tag"];
            if (Has(node, "layer")) go.layer = (int)node["layer"];
            if (Has(node, "position")) go.transform.localPosition = (Vector3)Convert(node["position"], typeof(Vector3), null, path);
            if (Has(node, "components"))
                foreach (string typeName in node["components"].Keys)
                {
                    Type type = FindType(typeName);
                    if (type == null) throw new InvalidDataException("View " + path + ": no component type " + typeName);
                    Component c = go.AddComponent(type);
                    pending.Add(new KeyValuePair<Component, JsonData>(c, node["components"][typeName]));
                }
            if (Has(node, "children"))
                foreach (JsonData child in node["children"])
                {
                    GameObject c = BuildNode(child, "GameObject", pending, path);
                    c.transform._parent = go.transform;
                    go.transform._children.Add(c.transform);
                }
            return go;
        }

        static bool Has(JsonData node, string key) { return node.IsObject && node.Keys.Contains(key); }

        public static Type FindType(string name)
        {
            Type t;
            if (_types.TryGetValue(name, out t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                .Where(x => typeof(Component).IsAssignableFrom(x) && (x.FullName == name || x.Name == name))
                .OrderBy(x => x.Namespace == null ? 0 : x.Namespace == "UnityEngine" ? 1 : 2).FirstOrDefault();
            return _types[name] = t;
        }

        static void Assign(Component c, string member, JsonData value, Transform root, string path)
        {
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(member, all);
                if (f != null) { f.SetValue(c, Convert(value, f.FieldType, root, path)); return; }
                PropertyInfo p = t.GetProperty(member, all);
                if (p != null && p.CanWrite) { p.SetValue(c, Convert(value, p.PropertyType, root, path)); return; }
            }
            throw new InvalidDataException("View " + path + ": " + c.GetType().Name + " has no member " + member);
        }

        static object Convert(JsonData v, Type type, Transform root, string path)
        {
            if (v == null) return null;
            if (type == typeof(string)) return v.IsString ? (string)v : v.ToJson();
            if (type == typeof(bool)) return (bool)v;
            if (type.IsEnum) return v.IsString ? Enum.Parse(type, (string)v) : Enum.ToObject(type, (int)v);
            if (type.IsPrimitive) return System.Convert.ChangeType(v.IsInt ? (int)v : v.IsLong ? (long)v : (double)v, type);
            if (type == typeof(Vector3)) return new Vector3(F(v, 0), F(v, 1), v.Count > 2 ? F(v, 2) : 0f);
            if (type == typeof(Vector2)) return new Vector2(F(v, 0), F(v, 1));
            if (type == typeof(Color)) return new Color(F(v, 0), F(v, 1), F(v, 2), v.Count > 3 ? F(v, 3) : 1f);
            if (type.IsArray)
            {
                Array a = Array.CreateInstance(type.GetElementType(), v.Count);
                for (int i = 0; i < v.Count; i++) a.SetValue(Convert(v[i], type.GetElementType(), root, path), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonData item in v) list.Add(Convert(item, type.GetGenericArguments()[0], root, path));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                string s = (string)v;
                if (s.StartsWith("res:"))
                {
                    Object asset = Resources.Load(s.Substring(4), typeof(Component).IsAssignableFrom(type) ? typeof(GameObject) : type);
                    return asset is GameObject g && type != typeof(GameObject) ? (object)g.GetComponent(type) : asset;
                }
                Transform t = s == "." ? root : root.Find(s);
                if (t == null) throw new InvalidDataException("View " + path + ": no child " + s);
                return type == typeof(GameObject) ? t.gameObject : type == typeof(Transform) ? t : (object)t.GetComponent(type);
            }
            object o = Activator.CreateInstance(type, true);
            foreach (string key in v.Keys)
            {
                FieldInfo f = type.GetField(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) throw new InvalidDataException("View " + path + ": " + type.Name + " has no field " + key);
                f.SetValue(o, Convert(v[key], f.FieldType, root, path));
            }
            return o;
        }

        static float F(JsonData v, int i) { return v[i].IsDouble ? (float)(double)v[i] : (int)v[i]; }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        /// <summary>What the engine gives inspector fields that a scene or prefab leaves unset: "" for strings, empty
        /// arrays and lists, new serializable objects, and a blank placeholder for an engine or NGUI object field.</summary>
        public static void FillInspectorDefaults(Component c)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) && f.GetValue(c) is var value && (value == null || (value is Object o && !o)))
                    {
                        object blank = Blank(f.FieldType, f.Name);
                        if (blank != null) f.SetValue(c, blank);
                    }
        }

        static readonly Assembly _standIns = typeof(View).Assembly;

        static object Blank(Type type, string name)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type.Assembly != _standIns || type.IsAbstract || type.IsInterface)
                return !typeof(Object).IsAssignableFrom(type) && type.IsClass && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type) : null;
            if (type == typeof(GameObject)) return new GameObject(name, false);
            if (type == typeof(Transform)) return new GameObject(name, false).transform;
            if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name, false).AddComponent(type);
            if (type.IsClass && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object blank = Activator.CreateInstance(type, true);
                if (blank is Object o) o.name = name;
                return blank;
            }
            return null;
        }
    }
}

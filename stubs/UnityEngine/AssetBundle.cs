// Stand-in for UnityEngine.AssetBundle, AssetBundleManifest and Hash128, reading the plain-text stand-in bundle format ("#bundle" + "@asset <name> <Type> [base64]" sections).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct Hash128
    {
        uint u0, u1, u2, u3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { u0 = u32_0; u1 = u32_1; u2 = u32_2; u3 = u32_3; }

        public static Hash128 Parse(string hashString)
        {
            var s = (hashString ?? "").Trim().ToLowerInvariant().PadRight(32, '0');
            uint Part(int i) { uint.TryParse(s.Substring(i * 8, 8), System.Globalization.NumberStyles.HexNumber, null, out var v); return v; }
            return new Hash128(Part(0), Part(1), Part(2), Part(3));
        }
        public override string ToString() { return u0.ToString("x8") + u1.ToString("x8") + u2.ToString("x8") + u3.ToString("x8"); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.u0 == b.u0 && a.u1 == b.u1 && a.u2 == b.u2 && a.u3 == b.u3; }
        public static bool operator !=(Hash128 a, Hash128 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Hash128 h && this == h; }
        public override int GetHashCode() { return (int)(u0 ^ u1 ^ u2 ^ u3); }
    }

    public class AssetBundleManifest : Object
    {
        readonly List<string> bundles = new List<string>();
        readonly Dictionary<string, Hash128> hashes = new Dictionary<string, Hash128>();
        readonly Dictionary<string, string[]> deps = new Dictionary<string, string[]>();

        // Payload lines: "<bundle> <hash>" optionally followed by " : <dep1> <dep2> ...".
        internal void Parse(string payload)
        {
            foreach (var raw in payload.Split('\n'))
            {
                var line = raw.Trim();
                if (line.Length == 0) continue;
                var colon = line.IndexOf(" : ", StringComparison.Ordinal);
                var head = (colon >= 0 ? line.Substring(0, colon) : line).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                var name = head[0];
                bundles.Add(name);
                hashes[name] = Hash128.Parse(head.Length > 1 ? head[1] : "");
                deps[name] = colon >= 0 ? line.Substring(colon + 3).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            }
        }

        public string[] GetAllAssetBundles() { return bundles.ToArray(); }
        public Hash128 GetAssetBundleHash(string assetBundleName) { return hashes.TryGetValue(assetBundleName, out var h) ? h : new Hash128(); }
        public string[] GetDirectDependencies(string assetBundleName) { return deps.TryGetValue(assetBundleName, out var d) ? (string[])d.Clone() : new string[0]; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object[] allAssets { get; internal set; } = new Object[0];
    }

    public sealed class AssetBundle : Object
    {
        const string Magic = "#bundle";

        sealed class Section { public string name, type, payload; public bool base64; }

        readonly List<Section> sections = new List<Section>();
        Object[] loaded;

        /// <summary>
        /// Only the text format whose first line is #bundle is read, and any other data gives null.
        /// Unity reads its own binary bundle files.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null) return null;
            var text = Encoding.UTF8.GetString(binary);
            if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
            var lines = text.Replace("\r\n", "\n").Split('\n');
            if (lines[0] != Magic) return null;

            var bundle = new AssetBundle();
            Section cur = null;
            var body = new List<string>();
            void Close()
            {
                if (cur == null) return;
                cur.payload = string.Join("\n", body);
                bundle.sections.Add(cur);
                body.Clear();
            }
            for (int i = 1; i < lines.Length; i++)
            {
                var line = lines[i];
                if (line.StartsWith("@asset ", StringComparison.Ordinal))
                {
                    Close();
                    // The name may hold spaces: the type, and "base64" after it, are the last words.
                    var parts = line.Substring(7).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    bool base64 = parts.Count > 2 && parts[parts.Count - 1] == "base64";
                    if (base64) parts.RemoveAt(parts.Count - 1);
                    string type = parts.Count > 1 ? parts[parts.Count - 1] : "TextAsset";
                    if (parts.Count > 1) parts.RemoveAt(parts.Count - 1);
                    cur = new Section { name = string.Join(" ", parts), type = type, base64 = base64 };
                }
                else if (cur != null) body.Add(line);
            }
            // A final newline is not part of the last payload: Split leaves an empty last line for it.
            if (body.Count > 0 && body[body.Count - 1].Length == 0) body.RemoveAt(body.Count - 1);
            Close();
            return bundle;
        }

        /// <summary>
        /// The bundle is loaded before this returns, and isDone is already true, as with
        /// LoadAllAssetsAsync below. Unity's requests complete over later frames.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            return new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary), isDone = true };
        }

        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null;
        }

        public string[] GetAllAssetNames() { return sections.Select(s => s.name).ToArray(); }

        /// <summary>
        /// The name must equal the section name exactly. Unity's LoadAsset also ignores case and
        /// accepts the asset's file name without its folder.
        /// </summary>
        public Object LoadAsset(string name)
        {
            int i = sections.FindIndex(s => s.name == name);
            return i < 0 ? null : LoadAllAssets()[i];
        }

        public Object[] LoadAllAssets()
        {
            if (loaded == null) loaded = sections.Select(Create).ToArray();
            return (Object[])loaded.Clone();
        }

        public AssetBundleRequest LoadAllAssetsAsync() { return new AssetBundleRequest { allAssets = LoadAllAssets(), isDone = true }; }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && loaded != null)
                foreach (var o in loaded) if (o) o.DestroyNow();
            destroyed = true;
        }

        static Object Create(Section s)
        {
            string stem = Path.GetFileNameWithoutExtension(s.name);
            switch (s.type)
            {
                case "GameObject": return CreatePrefab(stem, s.payload);
                case "TextAsset":
                    return new TextAsset { name = stem, data = s.base64 ? Convert.FromBase64String(s.payload.Trim()) : Encoding.UTF8.GetBytes(s.payload) };
                case "AssetBundleManifest":
                    var m = new AssetBundleManifest { name = "AssetBundleManifest" };
                    m.Parse(s.payload);
                    return m;
                // The payload is ignored for these two: a blank 2x2 texture and a material with no
                // shader are returned. Unity loads the stored texture and material.
                case "Texture2D": return new Texture2D(2, 2) { name = stem };
                case "Material": return new Material((Shader)null) { name = stem };
                case "Shader": return Shader.Find(stem);
            }
            var type = FindType(s.type);
            if (type == null)
            {
                Debug.LogWarning("AssetBundle: unknown asset type " + s.type + " for " + s.name);
                return null;
            }
            var obj = (Object)Activator.CreateInstance(type, true);
            obj.name = stem;
            if (s.payload.Trim().Length > 0) JsonUtility.FromJsonOverwrite(s.payload, obj);
            return obj;
        }

        // A prefab is a placeholder; each payload line "<child path or .>[TAB<Component>[TAB<json>]]" adds a
        // child, or a component with the serialized field values given, that the prefab carries
        // ("Transform" carries the child's local position).
        static GameObject CreatePrefab(string stem, string payload)
        {
            var go = GameObject.CreatePlaceholder(stem);
            foreach (var line in payload.Split('\n'))
            {
                var parts = line.Trim().Split(new[] { '\t' }, 3);
                if (parts[0].Length == 0) continue;
                var t = parts[0] == "." ? go.transform : go.transform.Find(parts[0]);
                if (parts.Length < 2) continue;
                if (parts[1] == "Transform") { t.localPosition = JsonUtility.FromJson<Vector3>(parts[2]); continue; }
                var c = t.gameObject.AddComponent(FindType(parts[1]));
                if (parts.Length == 3) JsonUtility.FromJsonOverwrite(parts[2], c);
            }
            return go;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            // The loaded assemblies and those they reference (a type's assembly may not be loaded yet).
            var asms = AppDomain.CurrentDomain.GetAssemblies().ToList();
            foreach (var asm in asms.ToArray())
                foreach (var r in asm.GetReferencedAssemblies())
                    if (!asms.Exists(a => a.FullName == r.FullName))
                        try { asms.Add(System.Reflection.Assembly.Load(r)); } catch (IOException) { }
            foreach (var asm in asms)
            {
                Type[] all;
                try { all = asm.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                t = all.FirstOrDefault(x => (x.FullName == name || x.Name == name) && typeof(Object).IsAssignableFrom(x) && !x.IsAbstract);
                if (t != null) break;
            }
            if (t != null) types[name] = t;
            return t;
        }
    }
}

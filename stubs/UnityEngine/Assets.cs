// Stand-in for Unity's assets: Resources.Load from the Resources folder beside the build (text assets,
// shaders, and prefabs written as plain JSON: name, components with their fields, children), asset bundles,
// meshes and renderers, the animator, the particle system and JsonUtility (over System.Text.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Shader : Object { }

    public class Material : Object { }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileName(f).StartsWith(Path.GetFileName(path) + "."))
                : null;
            if (file == null)
                return null;
            string key = typeof(T).Name + ":" + file;
            if (!Loaded.TryGetValue(key, out Object asset))
            {
                string name = Path.GetFileName(path);
                if (typeof(T) == typeof(GameObject))
                    asset = LoadPrefab(JsonDocument.Parse(File.ReadAllText(file)).RootElement, null);
                else if (typeof(T) == typeof(TextAsset))
                    asset = new TextAsset { name = name, text = File.ReadAllText(file) };
                else
                    asset = (Object)Activator.CreateInstance(typeof(T));
                asset.name = name;
                Loaded[key] = asset;
            }
            return asset as T;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };

        private static GameObject LoadPrefab(JsonElement node, Transform parent)
        {
            Engine.loadingAsset = true;
            var obj = new GameObject(node.GetProperty("name").GetString());
            Engine.loadingAsset = false;
            obj.transform.SetParent(parent, false);
            if (node.TryGetProperty("position", out JsonElement position))
                obj.transform.localPosition = ToVector(position);
            if (node.TryGetProperty("active", out JsonElement active))
                obj.SetActive(active.GetBoolean());
            if (node.TryGetProperty("components", out JsonElement components))
            {
                foreach (JsonProperty c in components.EnumerateObject())
                {
                    Type type = AppDomain.CurrentDomain.GetAssemblies()
                        .Select(a => a.GetType("UnityEngine." + c.Name) ?? a.GetType("UnityEngine.UI." + c.Name) ?? a.GetType(c.Name))
                        .First(t => t != null);
                    Component component = obj.AddComponent(type);
                    foreach (JsonProperty field in c.Value.EnumerateObject())
                    {
                        var info = type.GetField(field.Name);
                        info.SetValue(component, info.FieldType == typeof(Vector3) ? ToVector(field.Value) : field.Value.Deserialize(info.FieldType));
                    }
                }
            }
            if (node.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray())
                    LoadPrefab(child, obj.transform);
            }
            return obj;
        }

        private static Vector3 ToVector(JsonElement e) => new Vector3(e[0].GetSingle(), e[1].GetSingle(), e[2].GetSingle());
    }

    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;

        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public int subMeshCount = 1;

        /// <summary>Appends each mesh's vertices and triangles, applying no matrices; unmerged, each part counts as its own sub-mesh.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var verts = new List<Vector3>();
            var tris = new List<int>();
            foreach (CombineInstance part in combine)
            {
                tris.AddRange(part.mesh.triangles.Select(i => i + verts.Count));
                verts.AddRange(part.mesh.vertices);
            }
            vertices = verts.ToArray();
            triangles = tris.ToArray();
            subMeshCount = mergeSubMeshes ? 1 : combine.Length;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public class Animator : Component
    {
        private string _state;
        public void Play(string stateName) => _state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = _state };
    }

    public class ParticleSystem : Component
    {
        private MinMaxGradient _startColor;
        public MainModule main => new MainModule { system = this };

        public struct MainModule
        {
            internal ParticleSystem system;
            public MinMaxGradient startColor { get => system._startColor; set => system._startColor = value; }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, Options);
    }
}

// Stand-in for Unity's Resources: loads the placeholder files under the repository's Resources/ folder and the prefabs the scene registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] audio = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };
        static readonly string[] image = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".tif", ".tiff", ".exr" };
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static string root;

        // Makes the object loadable under that path (a prefab GameObject is marked as a prefab).
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go && !go.isPrefab)
            {
                go.MakePrefab();
            }
            registered[path] = asset;
        }

        internal static void Reset()
        {
            registered.Clear();
            loaded.Clear();
        }

        // env GAME_RESOURCES, else the first folder holding Resources/ above the current or the program's folder.
        static string Root()
        {
            if (root == null)
            {
                root = Environment.GetEnvironmentVariable("GAME_RESOURCES");
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (DirectoryInfo d = new DirectoryInfo(start); root == null && d != null; d = d.Parent)
                    {
                        if (Directory.Exists(Path.Combine(d.FullName, "Resources")))
                        {
                            root = Path.Combine(d.FullName, "Resources");
                        }
                    }
                }
            }
            return root;
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out Object asset))
            {
                return Fit(asset, type);
            }
            string dir = Path.Combine(Root() ?? "", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string file = Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => FromFile(f, type) != null);
            return file == null ? null : FromFile(file, type);
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        // Every asset of the type in the folder and below, by name.
        static Object[] LoadAll(string path, Type type)
        {
            List<Object> found = new List<Object>();
            foreach (KeyValuePair<string, Object> e in registered)
            {
                if ((path == "" || e.Key.StartsWith(path.TrimEnd('/') + "/")) && Fit(e.Value, type) != null)
                {
                    found.Add(Fit(e.Value, type));
                }
            }
            string dir = Path.Combine(Root() ?? "", path);
            if (Directory.Exists(dir))
            {
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    Object o = FromFile(f, type);
                    if (o != null)
                    {
                        found.Add(o);
                    }
                }
            }
            return found.OrderBy(o => o.name, StringComparer.Ordinal).ToArray();
        }

        static Object Fit(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            return typeof(Component).IsAssignableFrom(type) && asset is GameObject go ? go.GetComponent(type) : null;
        }

        // One asset per file and type, made on first load: clips from sound files, textures and sprites
        // from images, materials from .mat files.
        static Object FromFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string key = file + "|" + type.FullName;
            if (loaded.TryGetValue(key, out Object asset))
            {
                return asset;
            }
            string name = Path.GetFileNameWithoutExtension(file);
            if (audio.Contains(ext) && type.IsAssignableFrom(typeof(AudioClip)))
            {
                asset = new AudioClip { name = name, length = ClipLength(file) };
            }
            else if (image.Contains(ext) && type == typeof(Sprite))
            {
                // Any image file gives a sprite in this stub, while Unity gives one only for an
                // image imported as a sprite.
                asset = new Sprite { name = name };
            }
            else if (image.Contains(ext) && type.IsAssignableFrom(typeof(Texture)))
            {
                asset = new Texture { name = name };
            }
            else if (ext == ".mat" && type.IsAssignableFrom(typeof(Material)))
            {
                // A material loaded from a .mat file has no shader and no textures here, unlike
                // Unity, which restores the shader and properties saved in the file.
                asset = new Material((Shader)null) { name = name };
            }
            else
            {
                return null;
            }
            loaded[key] = asset;
            return asset;
        }

        // From a WAV header (data size / byte rate); 1 second for other or empty files.
        static float ClipLength(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            if (bytes.Length >= 44 && bytes[0] == 'R' && bytes[1] == 'I' && bytes[2] == 'F' && bytes[3] == 'F')
            {
                int byteRate = BitConverter.ToInt32(bytes, 28);
                int i = 12;
                while (i + 8 <= bytes.Length && byteRate > 0)
                {
                    int size = BitConverter.ToInt32(bytes, i + 4);
                    if (bytes[i] == 'd' && bytes[i + 1] == 'a' && bytes[i + 2] == 't' && bytes[i + 3] == 'a')
                    {
                        return (float)size / byteRate;
                    }
                    if (size < 0)
                    {
                        break;
                    }
                    i += 8 + size + (size & 1);
                }
            }
            // Any file that is not a WAV with a data chunk gives 1 second in this stub, unlike
            // Unity, where a clip's length comes from its decoded audio.
            return 1f;
        }
    }
}

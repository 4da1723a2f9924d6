// Stand-in for Unity's rendering types: renderers with their materials, materials with textures, sprites, cameras and lights (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        internal Renderer owner;

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetTexture(string name, Texture value) { textures[name] = value; }
        Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] sharedMaterials = new Material[0];

        // Reading material(s) gives this renderer its own copies, as Unity does.
        public Material material
        {
            get
            {
                Material[] own = materials;
                return own.Length > 0 ? own[0] : null;
            }
            set { SetFirst(value); }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < sharedMaterials.Length; i++)
                {
                    if (sharedMaterials[i] != null && sharedMaterials[i].owner != this)
                    {
                        sharedMaterials[i] = new Material(sharedMaterials[i]) { owner = this };
                    }
                }
                return sharedMaterials;
            }
            set { sharedMaterials = value; }
        }

        void SetFirst(Material value)
        {
            if (sharedMaterials.Length == 0)
            {
                sharedMaterials = new Material[1];
            }
            sharedMaterials[0] = value;
        }

        // Seen by the main camera: enabled, active and inside its view cone.
        public bool isVisible
        {
            // Visibility here is worked out only from the main camera's distance and angle, unlike
            // Unity, where it reflects whether any camera, scene view included, actually rendered
            // the object.
            get
            {
                Camera cam = Camera.main;
                if (!enabled || !gameObject.activeInHierarchy || cam == null)
                {
                    return false;
                }
                Vector3 toRenderer = transform.position - cam.transform.position;
                return toRenderer.magnitude <= cam.farClipPlane
                    && (toRenderer.magnitude < 1f || Vector3.Angle(cam.transform.forward, toRenderer) <= cam.fieldOfView);
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float farClipPlane = 1000f;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.Objects())
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class ParticleSystem : Component
    {
    }

    public class Canvas : Behaviour
    {
    }
}

// Stand-in for UnityEngine's renderers, materials, shaders, textures and lights: holders of their state, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        Shader()
        {
        }

        public static Shader Find(string name)
        {
            lock (_shaders)
            {
                if (!_shaders.TryGetValue(name ?? "", out Shader shader))
                {
                    shader = new Shader { name = name ?? "" };
                    _shaders[shader.name] = shader;
                }
                return shader;
            }
        }

        public static int PropertyToID(string name)
        {
            return Animator.StringToHash(name);
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            foreach (var kv in source._properties)
            {
                _properties[kv.Key] = kv.Value;
            }
        }

        internal Material(string name)
        {
            this.name = name;
            shader = Shader.Find("Standard");
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string propertyName)
        {
            return _properties.ContainsKey(propertyName);
        }

        public void SetColor(string propertyName, Color value)
        {
            _properties[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            return _properties.TryGetValue(propertyName, out object v) && v is Color c ? c : Color.white;
        }

        public void SetFloat(string propertyName, float value)
        {
            _properties[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            return _properties.TryGetValue(propertyName, out object v) && v is float f ? f : 0f;
        }

        public void SetInt(string propertyName, int value)
        {
            _properties[propertyName] = (float)value;
        }

        public int GetInt(string propertyName)
        {
            return (int)GetFloat(propertyName);
        }

        public void SetVector(string propertyName, Vector4 value)
        {
            _properties[propertyName] = value;
        }

        public Vector4 GetVector(string propertyName)
        {
            return _properties.TryGetValue(propertyName, out object v) && v is Vector4 f ? f : Vector4.zero;
        }

        public void SetTexture(string propertyName, Texture value)
        {
            _properties[propertyName] = value;
        }

        public Texture GetTexture(string propertyName)
        {
            return _properties.TryGetValue(propertyName, out object v) ? v as Texture : null;
        }

        public void EnableKeyword(string keyword)
        {
            _properties["keyword:" + keyword] = true;
        }

        public void DisableKeyword(string keyword)
        {
            _properties.Remove("keyword:" + keyword);
        }

        public bool IsKeywordEnabled(string keyword)
        {
            return _properties.ContainsKey("keyword:" + keyword);
        }
    }

    public class Texture : Object
    {
        [SerializeField]
        internal int _width;
        [SerializeField]
        internal int _height;

        public virtual int width
        {
            get { return _width; }
            set { _width = value; }
        }

        public virtual int height
        {
            get { return _height; }
            set { _height = value; }
        }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public sealed class Texture2D : Texture
    {
        Color[] _pixels;

        public Texture2D(int width, int height)
        {
            _width = width;
            _height = height;
            _pixels = new Color[width * height];
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        public Color GetPixel(int x, int y)
        {
            return x >= 0 && y >= 0 && x < _width && y < _height ? _pixels[y * _width + x] : Color.clear;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < _width && y < _height)
            {
                _pixels[y * _width + x] = color;
            }
        }

        public Color[] GetPixels()
        {
            return (Color[])_pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            _pixels = (Color[])colors.Clone();
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            ReadPixels(source, destX, destY, true);
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
        }

        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false)
        {
        }

        public bool Resize(int width, int height)
        {
            _width = width;
            _height = height;
            _pixels = new Color[width * height];
            return true;
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        bool _enabled = true;
        [SerializeField]
        Material[] _materials = { new Material("Default-Material") };

        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool useLightProbes { get; set; } = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public bool isVisible
        {
            get { return _enabled && gameObject.activeInHierarchy; }
        }

        public Bounds bounds
        {
            get { return new Bounds(transform.position, transform.lossyScale); }
        }

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set
            {
                if (_materials.Length == 0)
                {
                    _materials = new Material[1];
                }
                _materials[0] = value;
            }
        }

        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set { _materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        public Material[] materials
        {
            get { return sharedMaterials; }
            set { sharedMaterials = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public enum SkinQuality
    {
        Auto = 0,
        Bone1 = 1,
        Bone2 = 2,
        Bone4 = 4
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public SkinQuality quality { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
    }

    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
        Area = 3
    }

    public class Light : Behaviour
    {
        [SerializeField]
        LightType _type = LightType.Point;
        [SerializeField]
        float _intensity = 1f;
        [SerializeField]
        float _range = 10f;
        [SerializeField]
        Color _color = Color.white;

        public float spotAngle { get; set; } = 30f;

        public LightType type
        {
            get { return _type; }
            set { _type = value; }
        }

        public float intensity
        {
            get { return _intensity; }
            set { _intensity = value; }
        }

        public float range
        {
            get { return _range; }
            set { _range = value; }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
}

// Stand-in for UnityEngine's renderers, materials, textures and lights: holders of their state, nothing is drawn.
namespace UnityEngine
{
    public class Material : Object
    {
        Material()
        {
        }

        internal Material(string name)
        {
            this.name = name;
        }
    }

    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            ReadPixels(source, destX, destY, true);
        }

        /// <summary>
        /// Reads no pixels here, whereas Unity copies them from the active render target into the
        /// texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField]
        Material[] _materials = { new Material("Default-Material") };

        public bool useLightProbes { get; set; } = true;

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

        /// <summary>
        /// Returns and sets the shared material itself, whereas Unity gives each renderer its own
        /// copy of it on first access.
        /// </summary>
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
    }

    public class Light : Behaviour
    {
    }
}

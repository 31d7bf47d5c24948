// Stand-in for UnityEngine.Camera: its settings and the world/viewport/screen mappings, with no rendering.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Maps points between world, viewport and screen using only the transform, the aspect, and
    /// either the orthographic size or the field of view, with no clipping planes or projection
    /// matrix. A perspective half-height at depth z is |z|·tan(fov/2), about 5.77 at z 10 with fov
    /// 60. Camera.main is the first enabled, active camera tagged MainCamera, in the order the
    /// cameras were enabled.
    /// </summary>
    public class Camera : Behaviour
    {
        static readonly List<Camera> _enabled = new List<Camera>();

        [SerializeField]
        bool _orthographic;
        [SerializeField]
        float _orthographicSize = 5f;
        [SerializeField]
        float _fieldOfView = 60f;
        [SerializeField]
        Rect _rect = new Rect(0f, 0f, 1f, 1f);
        float? _aspect;

        public static Camera main
        {
            get { return _enabled.FirstOrDefault(c => c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera")); }
        }

        void OnEnable()
        {
            if (!_enabled.Contains(this))
            {
                _enabled.Add(this);
            }
        }

        void OnDisable()
        {
            _enabled.Remove(this);
        }

        public Rect pixelRect
        {
            get { return new Rect(_rect.x * Screen.width, _rect.y * Screen.height, _rect.width * Screen.width, _rect.height * Screen.height); }
            set { _rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        public int pixelWidth
        {
            get { return (int)pixelRect.width; }
        }

        public int pixelHeight
        {
            get { return (int)pixelRect.height; }
        }

        public float aspect
        {
            get { return _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { _aspect = value; }
        }

        float HalfHeightAt(float z)
        {
            return _orthographic ? _orthographicSize : Mathf.Abs(z) * Mathf.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeightAt(v.z);
            if (h < 1e-6f)
            {
                h = 1e-6f;
            }
            float w = h * aspect;
            return new Vector3(v.x / (2f * w) + 0.5f, v.y / (2f * h) + 0.5f, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeightAt(position.z);
            float w = h * aspect;
            Vector3 v = new Vector3((position.x - 0.5f) * 2f * w, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * v;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }
    }
}

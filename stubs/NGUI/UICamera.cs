// Stand-in for NGUI's UICamera: marks the UI camera and holds the touch being handled (set by whoever plays the input; by default a tap that did not move).
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 totalDelta;
    }

    public static MouseOrTouch currentTouch = new MouseOrTouch();

    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera ui in FindObjectsOfType<UICamera>())
            {
                Camera cam = ui.GetComponent<Camera>();
                if (cam != null && cam.enabled)
                {
                    return cam;
                }
            }
            return null;
        }
    }
}

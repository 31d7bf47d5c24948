/*
 * lastPos reports the position of the child MarkZoneEnd, which Ready must find before lastPos is
 * read.
 */
using UnityEngine;

public class Zone : MonoBehaviour {
    Transform _markZoneEnd;
    float length;

    public Vector3 lastPos {
        get {
            return _markZoneEnd.position;
        }
    }

    public void Ready() {
        _markZoneEnd = transform.Find("MarkZoneEnd");
    }
}

// Stand-in for NGUI's SpringPanel: eases its object's local position to a target over unscaled time, then stops.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target;
    public float strength = 10f;
    public OnFinished onFinished;

    void Update()
    {
        Vector3 next = Vector3.Lerp(transform.localPosition, target, 1f - Mathf.Exp(-strength * Time.unscaledDeltaTime));
        if ((next - target).sqrMagnitude < 0.01f)
        {
            transform.localPosition = target;
            enabled = false;
            onFinished?.Invoke();
            return;
        }
        transform.localPosition = next;
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

// Stand-in for NGUI's UIToggledObjects: shows its objects while the toggle on the same object is on, and hides the others.
using System.Collections.Generic;
using UnityEngine;

public class UIToggledObjects : MonoBehaviour
{
    public List<GameObject> activate = new List<GameObject>();
    public List<GameObject> deactivate = new List<GameObject>();

    internal void Apply(bool state)
    {
        foreach (GameObject go in activate)
        {
            if (go != null)
            {
                go.SetActive(state);
            }
        }
        foreach (GameObject go in deactivate)
        {
            if (go != null)
            {
                go.SetActive(!state);
            }
        }
    }
}

/*
 * Hides the child PropItem and makes it unpickable on Ready, then shows it and makes it pickable
 * 0.15 seconds after the first contact with a Terrain-tagged collider.
 */
using UnityEngine;
using DG.Tweening;

public class PropCollisionActivation : MonoBehaviour {
    PropItem propItem;
    bool isDelay;

    void Awake() {
        propItem = GetComponentInChildren<PropItem>();
    }

    public void Ready() {
        propItem.gameObject.SetActive(false);
        propItem.SetPickable(false);
        isDelay = false;
    }

    void OnCollisionEnter(Collision col) {
        if (!isDelay && col.transform.CompareTag("Terrain")) {
            isDelay = true;
            // isDelay lets only the first Terrain hit after Ready schedule this, and the false
            // argument makes the delay follow Time.timeScale.
            DOVirtual.DelayedCall(0.15F, () => {
                propItem.gameObject.SetActive(true);
                propItem.SetPickable(true);
            }, false);
        }
    }
}

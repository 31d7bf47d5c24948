/*
 * Switches a character between being posed by the Animator on its child "Anim" and being driven by
 * physics. Awake gathers every Rigidbody and Collider under Anim and starts them kinematic.
 * SetRagdolled(true) hands the body to physics and turns the Animator off, SetRagdolled(false)
 * makes it kinematic again, and Ready returns it to the animated state. AddForce pushes one
 * randomly chosen body part while physics is on.
 */
using UnityEngine;
using System.Collections.Generic;

public class RagdollHelper : MonoBehaviour {
    /// <summary>
    /// Bodies AddForce may pick from: every Rigidbody under Anim except those on the lower arms,
    /// lower legs and hips.
    /// </summary>
    List<Rigidbody> ragdollRigidbodies = new List<Rigidbody>();
    public class BodyPart {
        public Transform transform;
        public Vector3 storedPosition;
        public Quaternion storedRotation;
    }
    List<BodyPart> bodyParts = new List<BodyPart>();

    /// <summary>
    /// SetRagdolled only moves animated to ragdolled to blendToAnim, and only Ready sets animated
    /// again, so IsRagdolled stays true during blendToAnim.
    /// </summary>
    enum RagdollState {
        animated,
        ragdolled,
        blendToAnim
    }
    RagdollState state;

    Rigidbody[] managedRigidbodies;
    Collider[] colliders;

    Vector3 ragdolledHipPosition, ragdolledHeadPosition, ragdolledFeetPosition;

    Animator anim;
    [HideInInspector] public Transform trAnim;

    public float forceRange = 0.2f;

    void Awake() {
        trAnim = transform.FindChild("Anim");
        anim = trAnim.GetComponent<Animator>();
        HumanBodyBones[] until = {
            HumanBodyBones.LeftLowerArm,
            HumanBodyBones.RightLowerArm,
            HumanBodyBones.LeftLowerLeg,
            HumanBodyBones.RightLowerLeg,
            HumanBodyBones.Hips
        };
        if (trAnim != null) {
            managedRigidbodies = trAnim.GetComponentsInChildren<Rigidbody>(true);
            foreach (Rigidbody rb in managedRigidbodies) {
                // FindIndex gives -1 when this body sits on none of the five bones in until, and
                // only such bodies are kept for AddForce.
                int removeIndex = System.Array.FindIndex(until, hbb => rb.transform == anim.GetBoneTransform(hbb));
                if (removeIndex < 0) {
                    ragdollRigidbodies.Add(rb);
                }
            }
            colliders = trAnim.GetComponentsInChildren<Collider>(true);
        }
        SetKinematic(true);
    }


    public bool IsRagdolled() {
        return state != RagdollState.animated;
    }
    public void Ready() {
        SetKinematic(true);
        anim.enabled = true;
        state = RagdollState.animated;
    }
    public void SetRagdolled(bool flag, bool isOnAnim = true) {
        if (flag) {
            if (state == RagdollState.animated) {
                SetKinematic(false);
                anim.enabled = false;
                state = RagdollState.ragdolled;
            }
        }
        else {
            // A call to leave the ragdoll is ignored unless currently ragdolled; isOnAnim false
            // keeps the Animator off while the state still moves to blendToAnim.
            if (state == RagdollState.ragdolled) {
                SetKinematic(true);
                if (isOnAnim) {
                    anim.enabled = true;
                }
                state = RagdollState.blendToAnim;
                foreach (BodyPart b in bodyParts) {
                    b.storedRotation = b.transform.rotation;
                    b.storedPosition = b.transform.position;
                }
            }
        }
    }

    /// <summary>
    /// true freezes every managed body (kinematic, no collisions, no gravity) and disables all
    /// colliders; false turns all of these back on.
    /// </summary>
    void SetKinematic(bool isKin) {
        for (int i = 0; i < managedRigidbodies.Length; ++i) {
            Rigidbody rb = managedRigidbodies[i];
            rb.isKinematic = isKin;
            rb.detectCollisions = !isKin;
            rb.useGravity = !isKin;
        }

        bool flag = !isKin;
        for (int i = 0; i < colliders.Length; ++i) {
            colliders[i].enabled = flag;
        }
    }


    public void AddForce(float force, Vector3 impactPoint, Vector3 impactDir) {
        if (ragdollRigidbodies == null || ragdollRigidbodies.Count <= 0) {
            return;
        }
        // Example: force 10 with forceRange 0.2 draws the impulse size from MT19937.Range(8, 12).
        float factor = MT19937.Range(force * (1.0F - forceRange), force * (1.0F + forceRange));
        int index = MT19937.Range(0, ragdollRigidbodies.Count);
        // Random up and forward offsets are added before normalizing, so the direction varies per
        // hit while the size comes only from factor.
        Vector3 dir = impactDir + Vector3.up * MT19937.Range(-0.3F, 0.8F) + Vector3.forward * MT19937.Range(-0.6F, 0.4F);
        Rigidbody rbody = ragdollRigidbodies[index];
        rbody.AddForce(dir.normalized * factor, ForceMode.Impulse);
    }
}

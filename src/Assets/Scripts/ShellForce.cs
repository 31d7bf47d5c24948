/*
 * Gives the Rigidbody one randomized push and spin each time Ready is called. Each axis is drawn
 * from MT19937.Range(value - deviation, value + deviation), force and torque each use local or
 * world axes by their own flag, and torque values are multiplied by torqueScale.
 */
using UnityEngine;

public class ShellForce : MonoBehaviour {
    public bool relativeForce = true;
    public float x, xDeviation;
    public float y, yDeviation;
    public float z, zDeviation;
    public bool relativeTorque = false;
    public float torqueScale =100.0F;
    public float xRot, xRotDeviation;
    public float yRot, yRotDeviation;
    public float zRot, zRotDeviation;

    Rigidbody _r = null;

    public void Awake() {
        // Ready relies on a Rigidbody on this same object, fetched here before any Ready call.
        _r = this.GetComponent<Rigidbody>();
    }

    public void Ready() {
        if (relativeForce) {
            _r.AddRelativeForce(
                MT19937.Range(x - xDeviation, x + xDeviation),
                MT19937.Range(y - yDeviation, y + yDeviation),
                MT19937.Range(z - zDeviation, z + zDeviation));
        } else {
            _r.AddForce(
                MT19937.Range(x - xDeviation, x + xDeviation),
                MT19937.Range(y - yDeviation, y + yDeviation),
                MT19937.Range(z - zDeviation, z + zDeviation));
        }

        // Example: xRot 1 with xRotDeviation 0.5 draws from 0.5 to 1.5, giving 50 to 150 at the
        // default torqueScale of 100.
        if (relativeTorque) {
            _r.AddRelativeTorque(
                MT19937.Range(xRot - xRotDeviation, xRot + xRotDeviation) * torqueScale,
                MT19937.Range(yRot - yRotDeviation, yRot + yRotDeviation) * torqueScale,
                MT19937.Range(zRot - zRotDeviation, zRot + zRotDeviation) * torqueScale);
        } else {
            _r.AddTorque(
                MT19937.Range(xRot - xRotDeviation, xRot + xRotDeviation) * torqueScale,
                MT19937.Range(yRot - yRotDeviation, yRot + yRotDeviation) * torqueScale,
                MT19937.Range(zRot - zRotDeviation, zRot + zRotDeviation) * torqueScale);
        }
    }

}

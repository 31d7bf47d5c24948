using UnityEngine;

public class PropRotator : MonoBehaviour
{

	public float rotationVelocity = 60.0f; // in degree/s

	// Update is called once per frame
	void Update()
	{
		// Scaled by frame time, so 60 gives one full turn every 6 seconds.
		transform.Rotate(0f, rotationVelocity * Time.deltaTime, 0f); // x=0 degree, y=rotationVelocity, z=0degree
	}
}

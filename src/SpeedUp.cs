using UnityEngine;

public class SpeedUp : MonoBehaviour
{
	public float speedUpFactor;
	
	private void OnCollisionEnter(Collision speedUp)
	{
		// Converts the hit object's own forward into its local space, which always gives the local
		// forward axis.
		Vector3 speedUpDir = speedUp.gameObject.transform.InverseTransformDirection(speedUp.gameObject.transform.forward);
		// Pushes the colliding object; it must have a Rigidbody, or GetComponent returns null and
		// this throws.
		speedUp.gameObject.GetComponent<Rigidbody>().AddForce(speedUpDir*speedUpFactor,ForceMode.Impulse);
		
	}
}

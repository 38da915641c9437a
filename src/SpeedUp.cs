using UnityEngine;

public class SpeedUp : MonoBehaviour
{
	public float speedUpFactor;
	
	private void OnCollisionEnter(Collision collision)
	{
		// Pushes along the hit object's own forward, in world space.
		Vector3 speedUpDir = collision.gameObject.transform.forward;
		// Pushes the colliding object; it must have a Rigidbody, or GetComponent returns null and
		// this throws.
		collision.gameObject.GetComponent<Rigidbody>().AddForce(speedUpDir*speedUpFactor,ForceMode.Impulse);
		
	}
}

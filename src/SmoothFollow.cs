using UnityEngine;

/// <summary>
/// The race camera: follows its target from behind and above with damping, until the race ends.
/// </summary>
public class SmoothFollow : MonoBehaviour
{
	public Transform m_target;
	public float m_distance = 10.0f;
	public float m_height = 5.0f;
	public float m_damping = 3.0f;
	
	private bool m_following = true;
	
	void LateUpdate()
	{
		if (!m_following || m_target == null)
			return;
		
		Vector3 wantedPosition = m_target.position - m_target.forward * m_distance + Vector3.up * m_height;
		transform.position = Vector3.Lerp(transform.position, wantedPosition, m_damping * Time.deltaTime);
		transform.LookAt(m_target.position);
	}
	
	public void EndRace()
	{
		m_following = false;
	}
}

/*
 * Marks a point on a track and links to the next one, forming a chain. The waypoint flagged
 * m_isStart registers itself in a shared static field in Start. In the editor each waypoint draws
 * as a translucent red cube with a green line to its successor.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour 
{
	public bool m_isStart;
	
	public Waypoint m_nextWaypoint;
	
	/// <summary>
	/// Shared by all waypoints; the last start-flagged waypoint to run Start is the one kept.
	/// </summary>
	static Waypoint m_firstWaypoint;
	
	public Vector3 Position
	{
		get
		{
			return transform.position;
		}
	}
	
	/// <summary>
	/// An instance property over the shared static. It returns null, with a warning, until a start
	/// waypoint has run Start.
	/// </summary>
	public Waypoint FirstWaypoint
	{
		get
		{
			if (m_firstWaypoint == null)
			{
				Debug.LogWarning("Couldn't find first Waypoint");
			}
			
			return m_firstWaypoint;
		}
	}
	
	public Waypoint NextWaypoint
	{
		get
		{
			return m_nextWaypoint;
		}
		
		set
		{
			m_nextWaypoint = value;
		}
	}
	
	private void Start()
	{
		if (m_isStart)
		{
			if (m_firstWaypoint != null)
			{
				Debug.LogWarning("Several first waypoints found");
			}
			
			m_firstWaypoint = this;
		}
		
		if (!m_nextWaypoint)
		Debug.LogWarning("This waypoint is not connected,you need to set the next waypoint!",this);
	}
	
	private void OnDrawGizmos()
	{
    	Gizmos.color = new Color(1,0,0,.3f);
    	Gizmos.DrawCube(Position, new Vector3(5,5,5));
    	if (m_nextWaypoint)
    	{
	        Gizmos.color = Color.green;
			Gizmos.DrawLine(Position, m_nextWaypoint.Position);
		}
	}
}

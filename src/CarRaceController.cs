/*
 * Drives one race car through the scene's waypoints. Start collects every Waypoint and the
 * WheelsMiddle transform, and StartRacing arms the physics-step loop. FixedUpdate then counts down
 * the time limit and the impact cooldown, ends the race on timeout or zero health, and for
 * computer cars feeds steering, throttle and brake values into CarControl. Progress advances when
 * the car enters the next waypoint's trigger or, for computer cars, when it comes within
 * m_minWaypointDistance of it. Collisions and death zones lower health, and a stalled computer car
 * is moved back to its nearest waypoint.
 */
using UnityEngine;

[RequireComponent(typeof(CarControl))]
public class CarRaceController : MonoBehaviour
{
    public bool m_isUserControlled;

    /// <summary>
    /// Bounds of a random sideways shift added to the target waypoint's x position; a new value is
    /// drawn whenever the target changes, so computer cars spread across the track.
    /// </summary>
    public float m_minRandomOffset = -3.0f;
    public float m_maxRandomOffset = 3.0f;
    public bool m_allowRespawn;
    /// <summary>
    /// Distance at which the steering routine counts the target as reached, but that routine only
    /// runs above 5 units, so this check acts only between 5 and this value.
    /// </summary>
    public float m_minWaypointDistance = 6.0f;

    public bool m_useBrakingTriggers;
    public bool m_predictBrakingFromDot;

    public LayerMask m_obstaclesLayer;

    /// <summary>
    /// Seconds left in the race, counted down each physics step; reaching 0 ends the race as a
    /// loss.
    /// </summary>
    public float m_TimeLimit;
    public int m_Health;
    /// <summary>
    /// Cooldown after a counted impact: Impact subtracts health only while this is exactly 0.
    /// </summary>
    float m_ImpactTimer;

    /// <summary>
    /// Gates FixedUpdate: StartRacing sets it, and running out of time or health clears it.
    /// </summary>
    bool m_update;

    CarControl m_controller;

    Transform m_wheelTransform;
    int m_waypointsPassed = 0;

    Waypoint[] m_waypoints;
    Waypoint m_nextWaypoint;

    float m_respawnTimer;
    float m_rndWaypointOffset;
    float m_distanceToNextWaypoint;
    float m_steeringValue;
    /// <summary>
    /// Sideways correction from the obstacle rays; it is added to the steering before being
    /// recomputed, so each value takes effect on the following step.
    /// </summary>
    float m_extraSteer;
    /// <summary>
    /// Brake level kept between steps; braking triggers, corner prediction or the obstacle check
    /// set it.
    /// </summary>
    float m_brakeValue;
    float m_torqueValue;

    public GameObject Explosion;


    public float DistanceToWaypoint
    {
        get
        {
            return m_distanceToNextWaypoint;
        }
    }

    public int WaypointsPassed
    {
        get
        {
            return m_waypointsPassed;
        }
    }

    public int Lap
    {
        get
        {
            if (m_waypoints == null || m_waypoints.Length == 0)
            {
                return 0;
            }
            // Integer division: with 10 waypoints and 23 passed, this reports lap 2.
            return m_waypointsPassed / m_waypoints.Length;
        }
    }

    public bool UserControlled
    {
        get
        {
            return m_isUserControlled;
        }
    }

    void Start()
    {
        m_controller = GetComponent<CarControl>();

        // The order of the returned array decides which waypoint seeds m_nextWaypoint.
        m_waypoints = FindObjectsOfType<Waypoint>();
        // With no waypoint, m_nextWaypoint stays unset.
        if(m_waypoints.Length > 0)
        {
            m_nextWaypoint = m_waypoints[0];
        }
        else
        {
            Debug.LogWarning("Couldn't find waypoints in the scene");
        }
        m_wheelTransform = transform.FindChild("WheelsMiddle");
        if(m_wheelTransform == null)
        {
            Debug.LogWarning("Couldn't find WheelsMiddle transform for" + gameObject.name);
        }
    }

    /// <summary>
    /// Uses m_nextWaypoint from Start, so it must come after Start and needs at least one waypoint
    /// in the scene.
    /// </summary>
    public void StartRacing()
    {
        m_respawnTimer = 10.0f;
        m_controller.brakeInput = 0;
        m_rndWaypointOffset = Random.Range(m_minRandomOffset, m_maxRandomOffset);

        m_nextWaypoint = m_nextWaypoint.FirstWaypoint;

        m_update = true;
    }

    public void Impact(float impactSpeed)
    {
        if (m_ImpactTimer == 0)
        {
            // Health drops by the floored impact speed, e.g. 12.7 costs 12, and further impacts in
            // roughly the next second are ignored.
            m_Health -= (int)Mathf.Floor(impactSpeed);
            m_ImpactTimer = 1f;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        Impact(collision.relativeVelocity.magnitude);
    }

    void FixedUpdate()
    {
        if (!m_update)
            return;

        // Once the timer reaches or passes 0, it is snapped to exactly 0 on the next step, which
        // re-enables Impact.
        if (m_ImpactTimer > 0f)
            m_ImpactTimer -= Time.deltaTime;
        else
            m_ImpactTimer = 0f;

        if (m_TimeLimit > 0f) {
            m_TimeLimit -= Time.deltaTime;
        } else {
            m_TimeLimit = 0f;
            m_update = false;
            Explosion.SetActive (true);
            rigidbody.AddExplosionForce (20f, transform.position, 20f);
            InGameGUI.Instance.StopRace (false);
        }

        if (m_Health <= 0)
        {
            m_Health = 0;
            m_update = false;
            Explosion.SetActive(true);
            rigidbody.AddExplosionForce(200, new Vector3(transform.position.x, transform.position.y - 10, transform.position.z), 200);
            InGameGUI.Instance.StopRace(false);
        }


        // Measured from WheelsMiddle, so both that transform and a target waypoint must exist at
        // this point.
        m_distanceToNextWaypoint = Vector3.Distance(m_wheelTransform.position, m_nextWaypoint.Position);

        if (m_allowRespawn && !m_isUserControlled)
        {
            CheckNeedsRespawn();
        }

        if (!m_isUserControlled)
        {
            // Within 5 units steering is not recomputed, and the previous steering and throttle
            // values are applied again.
            if(m_distanceToNextWaypoint > 5)
            {
                SteerTowardsNextWaypoint();
            }

            m_controller.steerInput = m_steeringValue;
            m_controller.motorInput = m_torqueValue;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        // A trigger pass counts for user and computer cars alike and draws a new sideways offset.
        if(collider.gameObject == m_nextWaypoint.gameObject)
        {
            m_waypointsPassed++;
            m_nextWaypoint = m_nextWaypoint.NextWaypoint;
            m_rndWaypointOffset = Random.Range(m_minRandomOffset, m_maxRandomOffset);
        }
        else if(collider.name == "RespawnCollider")
        {
            Respawn();
        }
        else if (collider.gameObject.tag == "DeathZone")
        {
            m_Health = 0;
        }
    }

    public void Respawn()
    {
        Waypoint closestWaypoint = GetClosestWaypoint();
        // Lifted one unit above the waypoint, whereas the stall respawn puts the car exactly on
        // it.
        transform.root.position = closestWaypoint.Position + Vector3.up;
        transform.root.rotation = closestWaypoint.transform.rotation;
        transform.root.rigidbody.velocity = Vector3.zero;
    }

    /// <summary>
    /// Takes control away from the player and applies large brake and handbrake values.
    /// </summary>
    public void StopRacing()
    {
        m_controller.readUserInput = false;
        m_controller.brakeInput = 25.0f;
        m_controller.handbrakeInput = 25.0f;
    }

    /// <summary>
    /// Speeds under 2 count down from 10 seconds and any faster step resets the count, so a respawn
    /// follows about 9.5 seconds of steady crawling.
    /// </summary>
    void CheckNeedsRespawn()
    {
        //Respawn if we haven't been moving for a while
        if(transform.root.rigidbody.velocity.magnitude < 2.0f)
        {
            m_respawnTimer -= Time.deltaTime;
        }
        else
        {
            m_respawnTimer = 10.0f;
        }
        
        if(m_respawnTimer < 0.5)
        {
            Waypoint closestWaypoint = GetClosestWaypoint();
            transform.root.position = closestWaypoint.Position;
            transform.root.rotation = closestWaypoint.transform.rotation;
            transform.root.rigidbody.velocity = Vector3.zero;
            m_respawnTimer = 10.0f;
        }
    }

    /// <summary>
    /// Linear scan over all waypoints; returns null when the scene has none.
    /// </summary>
    Waypoint GetClosestWaypoint()
    {
        Waypoint currentWaypoint = null;
        float closestWaypointDist = float.PositiveInfinity;
        Vector3 vehiclePos = m_wheelTransform.position;
        foreach (Waypoint w in m_waypoints)
        {
            float distFromWaypoint = Vector3.Distance(w.Position, vehiclePos);
            if(distFromWaypoint < closestWaypointDist)
            {
                currentWaypoint = w;
                closestWaypointDist = distFromWaypoint;
            }
        }

        return currentWaypoint;
    }

    public void BrakeSmall(float brakePower)
    {
        // Acts only when m_useBrakingTriggers is set; the steering routine then applies the stored
        // value.
        if (m_useBrakingTriggers)
        {
            m_brakeValue = brakePower;
        }
    }

    public void ExitBrakeSmall()
    {
        if (m_useBrakingTriggers)
        {
            m_brakeValue = 0;
        }
    }


    void SteerTowardsNextWaypoint()
    {

        //Steer towards the waypoint
        if(m_distanceToNextWaypoint < m_minWaypointDistance)
        {
            m_waypointsPassed++;
            m_nextWaypoint = m_nextWaypoint.NextWaypoint;
            m_rndWaypointOffset = Random.Range(m_minRandomOffset, m_maxRandomOffset);
        }
		
		// Only x is shifted by the random offset, in world space; height comes from the car, so
		// the aim stays level.
		float nextWaypointX = m_nextWaypoint.Position.x + m_rndWaypointOffset;
		
        Vector3 nextWaypointPosition = new Vector3(nextWaypointX, m_wheelTransform.position.y, m_nextWaypoint.Position.z);
        // In the car's local frame, x divided by magnitude is the sine of the angle to the target,
        // giving steering in -0.5..0.5 before the extra correction; a target 45 degrees to the
        // right gives about 0.35.
        Vector3 vectorToNextWaypoint = m_wheelTransform.InverseTransformPoint(nextWaypointPosition);
        m_steeringValue = (vectorToNextWaypoint.x / vectorToNextWaypoint.magnitude) * 0.5f;
        m_steeringValue += m_extraSteer;

        m_controller.gearInput = 1;
        //Apply torque to reach target speed
        if (Mathf.Abs(m_steeringValue) < 0.5f)
        {
            // Throttle is the forward cosine minus the steering amount: a target straight ahead
            // gives 1, and the 45-degree case gives 0.71 - 0.35 = 0.35; steering of 0.5 or more
            // holds 0.8 instead.
            m_torqueValue = (vectorToNextWaypoint.z / vectorToNextWaypoint.magnitude) - Mathf.Abs(m_steeringValue);
        }
        else
        {
            m_torqueValue = 0.8f;
        }

	
	RaycastHit leftHit;
        Vector3 leftAngle = m_wheelTransform.forward + m_wheelTransform.right;
        // Both side rays reach 5 units on m_obstaclesLayer, and a miss sets its distance to 0, so
        // the comparison below treats a miss as nearer than any hit.
        if(Physics.Raycast(m_wheelTransform.position, leftAngle * (10 * 0.6f), out leftHit, 5 , (int)m_obstaclesLayer))
        {
            Debug.DrawRay(m_wheelTransform.position, leftAngle * 5, Color.yellow, 0.1f); 
        }
        else
        {
            leftHit.distance = 0;
        }

        RaycastHit rightHit;
        Vector3 rightAngle = m_wheelTransform.forward - m_wheelTransform.right;
        if (Physics.Raycast(m_wheelTransform.position, rightAngle * (10 * 0.6f), out rightHit, 5 , (int)m_obstaclesLayer))
        {
            Debug.DrawRay(m_wheelTransform.position, rightAngle * 5, Color.yellow, 0.1f); 
        }
        else
        {
            rightHit.distance = 0;
        }

 	//if Sensors on the two sides have the same value go straight, else go towards the free side
	if (Mathf.Abs(leftHit.distance - rightHit.distance) < 0.1f) {
		m_extraSteer = 0;
	} 
	else if (leftHit.distance < rightHit.distance) {
		// A right hit at 3.5 with a left miss gives 3.5 / 7 = 0.5 of extra steering; the opposite
		// case gives a negative value.
		m_extraSteer = rightHit.distance / 7;
	} else if (leftHit.distance > rightHit.distance) {
		m_extraSteer = -leftHit.distance / 7;
	}

	
		
 	
        //If we are going to hit an obstacle then just brake
        if (Physics.Raycast(m_wheelTransform.position, m_wheelTransform.forward, 5, (int)m_obstaclesLayer))
        {
            // The forward ray hit something within 5 units, so the previous brake input is stored
            // and a light 0.2 brake is applied.
            m_brakeValue = m_controller.brakeInput;
            m_controller.brakeInput = 0.2f;
            Debug.DrawRay(m_wheelTransform.position, m_wheelTransform.forward * 5, Color.red, 0.1f);
				
        }
        else if(m_predictBrakingFromDot && m_brakeValue == 0)
        {
            //Use the dot product to predict when to brake around corners
            Vector3 vehiclePos = m_wheelTransform.position;
            Vector3 vectorToWaypoint = nextWaypointPosition - vehiclePos;
            // Needs a waypoint after the current target.
            Vector3 nextNextWaypointPos = m_nextWaypoint.NextWaypoint.Position;
            Vector3 vectorWaypointToWaypoint = nextNextWaypointPos - nextWaypointPosition;

            float dot = Vector3.Dot(vectorToWaypoint.normalized, vectorWaypointToWaypoint.normalized);

            // A straight continuation gives 0, a right-angle turn 1 and a full reversal 2; the
            // value stays in m_brakeValue, so later steps reapply it through the last branch until
            // it is set back to 0.
            m_brakeValue = 1.0f - dot;
            m_controller.brakeInput = m_brakeValue;
        }
        else
        {
            m_controller.brakeInput = m_brakeValue;
        }
    }
}

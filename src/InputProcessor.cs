/*
 * Turns button state and steering axes into CarControl inputs each time processInput is called. UI
 * buttons call the pressed/released methods to set two flags. processInput reads those flags, the
 * accelerometer or Horizontal axis and the car's velocity, then picks a gear and writes steer,
 * motor, brake and handbrake onto the car. The brakeRelease flag it returns must be passed back in
 * on the next call.
 */
using UnityEngine;

public class InputProcessor : MonoBehaviour 
{
	public bool m_useGyroscope = false;
	private bool m_userIsBraking = false;
	private bool m_userIsAccelerating = false;
	
	/// <summary>
	/// In the reverseRequiresStop branch it is compared with squared speeds, so there it stands for
	/// a speed of about 0.45.
	/// </summary>
	private static float GEARSPEEDMIN = 0.2f;
	
	void Start()
	{
	}
	
	public void brakePressed()
	{
		m_userIsBraking = true;
	}
	
	public void brakeReleased()
	{
		m_userIsBraking = false;
	}
	
	public void acceleratorPressed()
	{
		m_userIsAccelerating = true;
	}
	
	public void acceleratorReleased()
	{
		m_userIsAccelerating = false;
	}
	
	/// <summary>
	/// With reverseRequiresStop false, a car moving forward faster than 0.2 drives forward and
	/// brakes normally. At or below that speed, the brake button engages reverse and drives
	/// backwards, the accelerator drives forward, and with neither pressed the gear goes neutral.
	/// </summary>
	public bool processInput(CarControl car, bool reverseRequiresStop, bool brakeRelease)
	{
		float steerInput = 0f;
		
		if (m_useGyroscope)
		{
			steerInput = Mathf.Clamp(Input.acceleration.x, -1f, 1f);

		}
		else
		{
			steerInput = Mathf.Clamp(Input.GetAxis("Horizontal"), -1f, 1f);
		}
		
		// The buttons are on or off, so these are always 0 or 1.
		float swipeAcceleratorInput = ((m_userIsAccelerating) ? 1 : 0);
		float swipeBrakeInput = ((m_userIsBraking) ? 1 : 0);
		
		float handbrakeInput = Mathf.Clamp(Input.GetAxis("Jump"), 0f, 1f);
		
		float velocityFwd = Vector3.Dot(car.rigidbody.velocity, car.transform.forward);
		float velocityRight = Vector3.Dot(car.rigidbody.velocity, car.transform.right);
		float angularSpeed = car.rigidbody.angularVelocity.magnitude;

		// Squaring drops the direction, so the checks below test how fast the car moves, not which
		// way.
		float relativeSpeed =  velocityFwd * velocityFwd;
		float relativeSkidSpeed =  velocityRight * velocityRight;
		
		float motorInput = 0;
		float brakeInput = 0;
		
		if (reverseRequiresStop)
		{
			// The car counts as stopped and released only with both buttons up, which re-arms gear
			// selection.
			if (relativeSpeed < GEARSPEEDMIN && swipeAcceleratorInput == 0 && swipeBrakeInput == 0)
			{
				brakeRelease = true;
				car.gearInput = 0;
			}
				
			if (brakeRelease)
			{
				if (relativeSpeed < GEARSPEEDMIN)
				{
					if (swipeBrakeInput > 0)
					{
						car.gearInput = -1;			
					}
					if (swipeAcceleratorInput > 0)
					{
						car.gearInput = 1;
					}
				}
				else if (relativeSkidSpeed < GEARSPEEDMIN && angularSpeed < GEARSPEEDMIN)
				{
					if (velocityFwd > 0 && car.gearInput <= 0)
					{
						if (swipeAcceleratorInput > 0 || swipeBrakeInput > 0)
						{
							car.gearInput = 1;
						}
					}
		
					if (velocityFwd < 0 && car.gearInput >= 0)
					{
						if (swipeAcceleratorInput > 0 || swipeBrakeInput > 0)
						{
							car.gearInput = -1;
						}
					}
				}
			}
		
			// In reverse gear the buttons swap roles: brake drives backwards and the accelerator
			// brakes.
			if (car.gearInput < 0)
			{
				motorInput = swipeBrakeInput;
				brakeInput = swipeAcceleratorInput;
			}
			else
			{
				motorInput = swipeAcceleratorInput;
				brakeInput = swipeBrakeInput;
			}
			
			// Any braking disarms gear changes until the car has stopped and both buttons are
			// released again.
			if (brakeInput > 0)
				brakeRelease = false;
		}
		else
		{
			if (velocityFwd > GEARSPEEDMIN)
			{
				car.gearInput = 1;
				motorInput = swipeAcceleratorInput;
				brakeInput = swipeBrakeInput;
				
			}
			else if (velocityFwd <= GEARSPEEDMIN && swipeBrakeInput > GEARSPEEDMIN)
			{
				car.gearInput = -1;
				motorInput = swipeBrakeInput;
				brakeInput = 0;				
			}
			else if (swipeAcceleratorInput > GEARSPEEDMIN && swipeBrakeInput <= 0)
			{
				car.gearInput = 1;
				motorInput = swipeAcceleratorInput;
				brakeInput = 0;
			}
			else if (swipeAcceleratorInput > GEARSPEEDMIN)
			{
				car.gearInput = 1;
			}
			else if (swipeBrakeInput > GEARSPEEDMIN)
			{
				car.gearInput = -1;
			}
			else
			{
				car.gearInput = 0;	
			}
			
			// This mode never keeps the release flag.
			brakeRelease = false;
		}
		
		car.steerInput = steerInput;
		car.motorInput = motorInput;
		car.brakeInput = brakeInput;
		car.handbrakeInput = handbrakeInput;
		
		return brakeRelease;
	}
}

/*
 * Blinks the UISprite by driving its alpha from a sine of time. After Duration seconds it waits
 * for a nearly transparent moment, raises OnFlashSpriteEnded with its object and removes itself.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class FlashSprite : MonoBehaviour {

	public delegate void FlashSpriteEndedHandler(GameObject go);
	public event FlashSpriteEndedHandler OnFlashSpriteEnded;
	private float m_startTime;
	private UISprite m_sprite;


	private float m_speed = 8.0f;
	public float Speed{
		set{
			m_speed = value;
		}
		
	}
	
	private float m_duration = 2.0f;
	public float Duration{
		set{
			m_duration = value;
		}
	}
		

	void Start () {
		m_startTime = Time.time;
		m_sprite = GetComponent<UISprite>();
 	}

	// Update is called once per frame
	void Update () {
		float alpha = Mathf.Sin(Time.time * m_speed); 

		// Lerp clamps its factor to 0..1, so the sprite stays fully opaque through each negative
		// half of the sine.
		m_sprite.alpha = Mathf.Lerp(1.0f, 0.0f, alpha);

		if (m_sprite.alpha < 0.2f && Time.time > m_startTime + m_duration) {
			Stop ();
		}
	}
	
	private void Stop(){
		if (OnFlashSpriteEnded != null)
			OnFlashSpriteEnded (gameObject);
		
		DestroyImmediate (this);
	}
}

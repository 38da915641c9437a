using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class FillScreenSprite : MonoBehaviour {
	/// <summary>
	/// Scales the sprite to cover the whole camera view, using the larger of the width and height
	/// ratios, so one axis may spill over. A 20x10 view and a 10x10 sprite give scale 2, and a
	/// 20x20 sprite. Assumes an orthographic main camera.
	/// </summary>
	void Awake(){
		//Get reference to Camera
		Camera _cameraRef = Camera.main;
		
		//Grab the point at the bottom left of our viewport [0,0] = bottom left of camera
		Vector3 _min = _cameraRef.ScreenToWorldPoint(Vector3.zero);
		
		//Grab the point at the top right of our viewport [1,1] = top right of camera
		Vector3 _max = _cameraRef.ScreenToWorldPoint(new Vector3(_cameraRef.pixelWidth, _cameraRef.pixelHeight, 0));
		
		//Get vertical and horizontal sizes
		float _verticalSize = (_max.y - _min.y); 
		float _horizontalSize = (_max.x - _min.x);
		
		//Get reference to our sprite renderer component
		SpriteRenderer _spriteRendererRef = (SpriteRenderer)renderer;
		
		//Get horizontal and vertical size of requested texture (unscaled)
		//Divide by two to get extents since the sprite center is the middle of the texture
		float _spriteWidth = _spriteRendererRef.bounds.extents.x*2;
		float _spriteHeight = _spriteRendererRef.bounds.extents.y*2;
		
		//Determine the scale we need to apply to our sprite to make it fit the screen.
		float _scale = Mathf.Max((_horizontalSize/_spriteWidth), (_verticalSize / _spriteHeight));
		
		//Set our scale
		transform.localScale = new Vector3(_scale,_scale,1);
		
		//Set the position to the center of the screen
		transform.localPosition = new Vector3(0,0,transform.localPosition.z);
	}
}

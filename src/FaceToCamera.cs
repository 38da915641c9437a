using UnityEngine;

public class FaceToCamera : MonoBehaviour
{
    // Use this for initialization
    Camera cam;
    void Start()
    {
        cam = Camera.main;
    }
   
    // Update is called once per frame
    void Update()
    {
        // Turns the forward axis to the main camera every frame.
        transform.LookAt(cam.transform.position);

    }
}

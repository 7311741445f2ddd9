using UnityEngine;

public class DayAndNightHandler : MonoBehaviour {

    public float rotationSpeed = 10f;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        // Orbits the world origin around the x axis while always facing it. At 10 degrees per
        // second one cycle takes 36 seconds.
        transform.RotateAround(Vector3.zero, Vector3.right, rotationSpeed * Time.deltaTime);
        transform.LookAt(Vector3.zero);
    }
}

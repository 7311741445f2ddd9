using UnityEngine;

public class followcursor : MonoBehaviour {

    public float speedH = 2.0f;
    public float speedV = 2.0f;
    
    public AudioSource lmgRotation;

    float yaw;
    float pitch;
    private bool updated;
    float speed = 10.0f;
    public GameObject vrCamera;

    float xAngle, yAngle;
    float xAngTemp, yAngTemp;

    private bool isPlayed;

    Vector3 firstPoint;
    Vector3 secondPoint;


    // Use this for initialization
    void Start()
    {

        // Gyro and sensor compensation are turned on at start, and GvrViewer.Create sets up the
        // Google VR viewer.
        Input.gyro.enabled = true;
        Input.compensateSensors = true;

        GvrViewer.Create();
    }

    // Update is called once per frame
    void Update () {
        // Aims only while alive in either mode. In VR mode this script leaves rotation to the VR
        // camera.
        if (GunScript.isAlive || GunScriptMP.isAlive)
        {
            if (!OpenScene.isVrActive)
            {
                if (GunScript.gyroActive || GunScriptMP.gyroActive)
                {
                    // Acceleration is in g: one g along an axis turns the gun half round.
                    transform.eulerAngles = new Vector3(Input.acceleration.x, -Input.acceleration.y, 0) * 180.0f;
                }
                else
                {
                    // get the first touch
                    if (Input.touchCount > 0)
                    {
                        // if the touch phase started
                        if (Input.GetTouch(0).phase == TouchPhase.Began)
                        {
                            // get its position, and copy the other rotation positions
                            firstPoint = Input.GetTouch(0).position;
                            // A drag is measured from the angles held at touch start, so each new
                            // drag continues from the last aim instead of snapping back.
                            xAngTemp = xAngle; yAngTemp = yAngle;
                        }
                        if (Input.GetTouch(0).phase == TouchPhase.Moved)
                        {
                            // again, get the touch position
                            secondPoint = Input.GetTouch(0).position;
                            // update the angles according to the calculation
                            xAngle = xAngTemp + (secondPoint.x - firstPoint.x) * 360.0f / Screen.width;
                            yAngle = yAngTemp - (secondPoint.y - firstPoint.y) * 90.0f / Screen.height;
                            // set the transform rotation using the angles created
                            transform.rotation = Quaternion.Euler(yAngle, xAngle, 0.0f);
                        }
                    }
                }
            }
            
        }
    }
}

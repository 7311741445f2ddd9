// Stand-ins for two device plug-ins: the Google VR viewer (GvrViewer) and the phone's vibrator
// (VibrationControl). Neither device is here; each keeps what it was asked to do, and the vibrator
// prints what the player would feel.
using UnityEngine;

public class GvrViewer : MonoBehaviour
{
    static GvrViewer instance;

    /// <summary>Head tracking: while VR is on, the phone's attitude turns every camera, as the viewer does.</summary>
    void Update()
    {
        if (UnityEngine.XR.XRSettings.enabled)
            foreach (Camera view in FindObjectsOfType<Camera>()) view.transform.rotation = Input.gyro.attitude;
    }

    /// <summary>Makes the viewer object once; a later call keeps the one there is.</summary>
    public static void Create()
    {
        if (instance == null) instance = new GameObject("GvrViewerMain").AddComponent<GvrViewer>();
    }
}

public static class VibrationControl
{
    /// <summary>The duration of the last vibration, and how many there were.</summary>
    public static long lastDuration;
    public static int count;

    public static void Vibrate(long milliseconds)
    {
        lastDuration = milliseconds;
        count++;
        Debug.Log("[vibrator] vibrates for " + milliseconds + " ms");
    }
}

using UnityEngine;

public class Aircraft : MonoBehaviour
{
    // the aircraft's own heading, the yaw of its rotation
    public static float HDG;

    void Start()
    {
        transform.localPosition = Globals.InitPosition;
        transform.localEulerAngles = Globals.InitRotation;
    }

    void Update()
    {
        HDG = transform.localEulerAngles.y;
    }
}

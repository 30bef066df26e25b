/*
 * Turns the viewer camera each frame from swipe and pinch input. Yaw goes on the camera's parent
 * and pitch on the camera itself. Pitch is kept within 80 degrees up or down and field of view
 * within 40 to 90 degrees. The parent's yaw is published as a signed angle in vrCamParentRot.
 */
using UnityEngine;

public class SvrCameraHandler : MonoBehaviour
{
    public static SvrCameraHandler Instance { get; private set; }

    public Camera vrCam;
    Transform vrCamParent;

    public float vrCamParentRot;

    public InputSwipe inputSwipe;
    public InputPinch inputPinch;

    public bool isHovering;

    private void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }

        // Cached once in Awake, so the camera must already have a parent at that point.
        vrCamParent = vrCam.transform.parent;
    }

    private void Update()
    {
        UpdateCam();
    }

    void UpdateCam()
    {
        vrCamParent.localEulerAngles += new Vector3(0, inputSwipe.DeltaTouch.y, 0);
        vrCam.transform.localEulerAngles += new Vector3(inputSwipe.DeltaTouch.x, 0, 0);

        float xAxis = vrCam.transform.localEulerAngles.x;
        // Euler angles read back in the range 0 to 360, so 350 becomes -10 before clamping.
        // Without this step a small upward tilt would clamp to 80.
        xAxis = xAxis >= 180 ? xAxis - 360 : xAxis;
        vrCam.transform.localEulerAngles = new Vector3(Mathf.Clamp(xAxis, -80, 80), vrCam.transform.localEulerAngles.y, 0);

        // Each unit of pinch delta changes the field of view by 10 degrees.
        vrCam.fieldOfView += inputPinch.DeltaPinch * 10;
        vrCam.fieldOfView = Mathf.Clamp(vrCam.fieldOfView, 40, 90);

        float camParentRotFix = vrCamParent.localEulerAngles.y;
        // For example, 270 becomes -90, which gives a range of -180 to 180.
        vrCamParentRot = camParentRotFix > 180 ? camParentRotFix - 360 : camParentRotFix;
    }

    public void ResetCam()
    {
        vrCamParent.localEulerAngles = Vector3.zero;
        vrCam.transform.localEulerAngles = Vector3.zero;
    }

    public void SetHovering(bool isTrue)
    {
        isHovering = isTrue;
    }
}

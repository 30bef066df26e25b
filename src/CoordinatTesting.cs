/*
 * Moves a sphere along Y to follow a pivot's tilt. Each frame the pivot's X angle is normalized to
 * -180..180 and turned into a quaternion. Its x component, divided by that of a 90-degree
 * rotation, gives a ratio that scales the cylinder height.
 */
using UnityEngine;

public class CoordinatTesting : MonoBehaviour
{
    public Transform redSphere;
    public Transform cylinder, sphere;
    public Transform buttonPivot;
    public float coorMid, coorRange;

    private float constCylinderHeight;
    private float constRad;
    // Start is called before the first frame update
    void Start()
    {
        constCylinderHeight = cylinder.transform.localScale.x;
        var sphereRot = Quaternion.Euler(new Vector3(90, 0, 0));
        // This is the x of a 90-degree rotation, sin(45°) ≈ 0.707, which serves as the reference
        // for a full tilt.
        constRad = sphereRot.x;
        redSphere.position = new Vector3(redSphere.position.x, redSphere.position.y, constCylinderHeight);
    }
    //In update function
    void Update()
    {
        var angleInDeg = buttonPivot.transform.eulerAngles.x;

     

        // eulerAngles reports 0..360, so 350 becomes -10 and tilts the other way give a negative
        // ratio.
        angleInDeg = angleInDeg >= 180 ? angleInDeg - 360 : angleInDeg;


        var sphereRot = Quaternion.Euler(new Vector3(angleInDeg, 0, 0));

        //Calculate the scale percentage
        var scaleValue = sphereRot.x / constRad;

        // Example: a 45-degree tilt gives sin(22.5°)/sin(45°) ≈ 0.383/0.707 ≈ 0.54, which puts the
        // sphere at about -0.54 times the cylinder height.
        redSphere.position = new Vector3(redSphere.position.x, scaleValue * -constCylinderHeight, redSphere.position.z);
    }
}

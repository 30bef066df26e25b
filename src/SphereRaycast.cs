/*
 * Each frame, casts a ray from the main camera through the mouse position, up to 100 units, and
 * moves the yellow sphere to the first hit on the chosen layers.
 */
using UnityEngine;

public class SphereRaycast : MonoBehaviour
{
    [SerializeField]
    Transform yellowSphere;

    void Update()
    {
        // The mask 256 | 512 | 1024 = 1792 limits hits to layers 8, 9 and 10.
        int layer = (1 << 8) | (1 << 9) | (1 << 10);
        RaycastHit hit;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100f, layer))
        {


            yellowSphere.position = hit.point;

            Debug.Log("You selected the " + hit.transform.name); // ensure you picked right object
        }

    
    }
}

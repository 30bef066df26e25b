/*
 * Turns the dragged hotspot to face the point under the mouse.
 */
using UnityEngine;

public class HotspotDragHandler : MonoBehaviour {
  public void OnHotspotDrag()
  {
        // The ray hits only layers 8, 9 and 10, within 100 units.
        int layerMask = 1 << 8 | 1 << 9 | 1 << 10;
        RaycastHit hit;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100f, layerMask))
        {
            StaticData.currentButtonHotspotTransform.LookAt(hit.point);
        }
    }
}

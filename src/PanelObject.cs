/*
 * Base for overlay panels; it hides the overlay at Start and can register it with
 * PanelHandler.Instance as the current overlay.
 */
using UnityEngine;

public abstract class PanelObject : MonoBehaviour
{
    public GameObject overlay;

    private void Start()
    {
        overlay.SetActive(false);
    }

    public void SetOverlayToPanelHandler()
    {
        PanelHandler.Instance.SetNewCurrentOverlay(overlay);
    }
}

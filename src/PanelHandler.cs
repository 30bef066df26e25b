/*
 * Keeps one overlay shown at a time through a static Instance. A new overlay hides the previous
 * one, unless it is the same object, and is then activated and stored as current.
 */
using UnityEngine;

public class PanelHandler : MonoBehaviour
{
    public static PanelHandler Instance { get; private set; }

    GameObject currentOverlay;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    public void SetNewCurrentOverlay(GameObject overlay)
    {
        if (currentOverlay != null && currentOverlay != overlay)
        {
            currentOverlay.SetActive(false);
        }

        currentOverlay = overlay;
        currentOverlay.SetActive(true);
    }
}

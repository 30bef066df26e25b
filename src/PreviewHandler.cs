/*
 * Opens the preview panel as the overlay and raises the OnActivePreview event so listeners can set
 * up the preview.
 */
using UnityEngine;

public class PreviewHandler : PanelObject
{
    public static PreviewHandler Instance { get; private set; }

    [SerializeField] GameEvent OnActivePreview;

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
    }

    public void InitHandler()
    {
        SetOverlayToPanelHandler();
        OnActivePreview.Raise();
    }
}

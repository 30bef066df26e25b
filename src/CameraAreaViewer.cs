/*
 * Singleton that fits the camera's viewport to the screen area left free by a UI viewer panel. The
 * rect is computed in Start and again whenever the screen resolution changes. SetMainMode applies
 * that rect, while SetPreviewMode widens the camera to the full screen.
 */
using UnityEngine;

public class CameraAreaViewer : MonoBehaviour
{
    public Camera cam;
    public Canvas canvas;
    public Transform player;
    public RectTransform area_Viewer;
    public float playerRotY;

    public static CameraAreaViewer Instance { get; private set; }
    private Rect camViewerRec;

    private Vector2 resolution;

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
        resolution = new Vector2(Screen.width, Screen.height);
    }

    private void Start()
    {
        SetCameraViewportRect();
    }

    private void Update()
    {
        UpdateCameraViewport();
    }

    public void SetPreviewMode()
    {
        cam.rect = new Rect(0,0,1,1);
    }

    public void SetMainMode()
    {
        // Applies the last computed rect; a recompute after a resize takes effect only on the next
        // call here.
        cam.rect = camViewerRec;
    }

    private void UpdateCameraViewport()
    {
        if (resolution.x != Screen.width || resolution.y != Screen.height)
        {
            SetCameraViewportRect();
            resolution.x = Screen.width;
            resolution.y = Screen.height;
        }
    }

    private void SetCameraViewportRect()
    {
        float top = Mathf.Abs(area_Viewer.sizeDelta.y / 2) + area_Viewer.anchoredPosition.y;
        float left = Mathf.Abs(area_Viewer.sizeDelta.x / 2) + area_Viewer.anchoredPosition.x;
        // Panel size is in canvas units, so it is scaled to pixels and subtracted from the screen.
        // A 400-wide panel at scale 1 on a 1920-pixel screen leaves (1920-400)/1920 ≈ 0.79 of the
        // width.
        float width = (Screen.width - Mathf.Abs(canvas.scaleFactor * area_Viewer.sizeDelta.x)) / Screen.width;
        float height = (Screen.height - Mathf.Abs(canvas.scaleFactor * area_Viewer.sizeDelta.y)) / Screen.height;
        float x = left * canvas.scaleFactor / Screen.width;
        float y = top * canvas.scaleFactor / Screen.height;

        camViewerRec = new Rect(
            x,
            y,
            width,
            height
        );
    }
}

/*
 * Saves a numbered JPG screenshot into folder each time Space is pressed, but only when running in
 * the Windows editor.
 */
using UnityEngine;
using System.IO;

public class ScreenshotForSample : MonoBehaviour
{
    public string folder;
    int index = 1;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space) && Application.platform == RuntimePlatform.WindowsEditor)
        {
            Capture();
        }
    }

    private void Capture()
    {
        // index persists between captures and skips names already taken, so with 1.jpg and 2.jpg
        // present the next shot is 3.jpg.
        while (File.Exists(Path.Combine(folder, index + ".jpg")))
        {
            index += 1;
        }

        ScreenCapture.CaptureScreenshot(Path.Combine(folder, index + ".jpg"));
    }
}

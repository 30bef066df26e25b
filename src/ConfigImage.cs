/*
 * Renders an image slide popup: a title, and one slide at a time with its caption, image and next
 * and previous buttons. InitHandler orients the object from the popup's stored icon rotation and
 * resets to the first slide. UpdatePreview and SelectSlide redraw from whichever popup data was
 * last passed in. Images are read from disk in a coroutine, falling back to the image slide folder
 * when the stored path no longer exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConfigImage : MonoBehaviour
{

    [SerializeField] private Text title = null;
    [SerializeField] private Text caption = null;
    [SerializeField] private RawImage image = null;
    [SerializeField] private AspectRatioFitter aspectRatio = null;
    [SerializeField] private TextVerticalFitter textVerticalFitter = null;

    [SerializeField] private GameObject buttonNext = null;
    [SerializeField] private GameObject buttonPrev = null;

    public GameObject canvasImage = null;
    [SerializeField] private Transform cameraPreview = null;

    private VrData.ImageSlidePopup currentImageData;
    private int currentIndex;

    public void InitHandler(VrData.ImageSlidePopup imageData)
    {
        currentImageData = imageData;
        transform.localRotation = Quaternion.Euler(currentImageData.iconRotation);
        if (cameraPreview != null)
        {
            // When a camera preview is assigned, it takes the same world rotation so it faces the
            // popup.
            cameraPreview.rotation = transform.rotation;
        }
        currentIndex = 0;
        // Only the title is drawn here; the first slide appears on the next SelectSlide call.
        UpdateTitle(currentImageData.content.title);
    }

    public void UpdatePreview(VrData.ImageSlidePopup imageData)
    {
        currentImageData = imageData;
        UpdateTitle(currentImageData.content.title);
        SelectSlide(currentIndex);
    }

    public void SelectSlide(int index)
    {
        currentIndex = index;
        UpdateButtonNextPrev();

        // An empty slide list clears the caption and makes the image transparent instead of
        // indexing into the list.
        if (currentImageData.content.slides.Count == 0)
        {
            UpdateCaption("");
            image.color = Color.clear; // hide image
        }
        else
        {
            UpdateCaption(currentImageData.content.slides[currentIndex].caption);
            UpdateImageUrl();
            textVerticalFitter.SetText(currentImageData.content.slides[currentIndex].caption);
        }
        
    }

    public void UpdateTitle(string content)
    {
        title.text = content;
    }

    public void UpdateCaption(string content)
    {
        caption.text = content;
    }

    public void UpdateImageUrl()
    {
        // The image is hidden first, so a slide with no image or a missing file does not keep
        // showing the previous picture.
        image.color = Color.clear;
        string url = currentImageData.content.slides[currentIndex].imgUrl;

        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        StartCoroutine(SetTextureByPath(url));
    }

    IEnumerator SetTextureByPath(string path)
    {
        string fileName = System.IO.Path.GetFileName(path);
        string pathToCheck = path;
        if (!System.IO.File.Exists(path))
        {
            // Falls back to a same-named file in the image slide folder, so slides still load when
            // their original location is gone.
            pathToCheck = System.IO.Path.Combine(StaticUrl.imageSlideFolderPath, fileName);

            if (!System.IO.File.Exists(pathToCheck))
            {
                Debug.LogWarning("File path didn't exist : " + path);
                yield break;
            }
        }

        // image
        Texture2D tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        byte[] bytes = System.IO.File.ReadAllBytes(pathToCheck);
        tex.LoadImage(bytes);
        yield return tex;

        image.color = Color.white;
        // The previous texture is destroyed before it is replaced, so repeated slide changes do
        // not leave unused textures in memory.
        Destroy(image.texture);
        image.texture = tex;
        // Width over height: a 1600x900 image gives about 1.78.
        aspectRatio.aspectRatio = (float)tex.width / tex.height;
    }

    public void UpdateButtonNextPrev()
    {
        // Both buttons start hidden. With 3 slides, index 0 shows only next, index 2 only
        // previous, and index 1 both.
        buttonNext.SetActive(false);
        buttonPrev.SetActive(false);

        int totalSlide = currentImageData.content.slides.Count;

        if (totalSlide == 1) // have 1 slide only
        {
            return;
        }

        if (currentIndex == 0)
        {
            buttonNext.SetActive(true);
        }
        else if (currentIndex == totalSlide - 1)
        {
            buttonPrev.SetActive(true);
        }
        else
        {
            buttonNext.SetActive(true);
            buttonPrev.SetActive(true);
        }
    }

    public void OnNextButton()
    {
        int totalSlide = currentImageData.content.slides.Count;
        int nextIndex = currentIndex + 1;
        if(nextIndex >= totalSlide)
        {
            return;
        }
        SelectSlide(nextIndex);
    }

    public void OnPreviousButton()
    {
        int previousIndex = currentIndex - 1;
        if (previousIndex < 0)
        {
            return;
        }
        SelectSlide(previousIndex);
    }
}

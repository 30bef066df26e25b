/*
 * Singleton editor for an image slide popup. Edits go into a copy of the popup data, shown live
 * through the ConfigImage preview, and only OnSave writes them back to the original. OpenConfigure
 * copies the data, rebuilds the pooled slide-number buttons and selects the first slide; closing
 * without saving drops the copy. Each slide-number button calls SelectSlide with its index, which
 * moves the highlight and loads that slide's caption and file name into the fields.
 */
using System.IO;
using Crosstales.FB.Demo;
using UnityEngine;
using UnityEngine.UI;

public class ConfigImagePopup : MonoBehaviour
{
    [SerializeField] private InputField input_Title = null;
    [SerializeField] private InputField input_Caption = null;
    [SerializeField] private InputField input_ImageUrl = null;
    [SerializeField] private Image content_Edit = null;
    [SerializeField] private GameObject configureImagePopup = null;
    [SerializeField] private ConfigImage configureImage = null;

    [Header("Slide Component")]
    [SerializeField] private Transform slideNumberContent = null;
    [SerializeField] private ObjectPool slideNumberPool = null;

    /// <summary>
    /// The popup being edited; only OnSave changes it.
    /// </summary>
    private VrData.ImageSlidePopup currentImageSlidePopup;
    /// <summary>
    /// Working copy that every edit targets until saved.
    /// </summary>
    private VrData.ImageSlidePopup imageSlidePopupCache;
    private int currentIndex;

    public static ConfigImagePopup Instance { get; private set; }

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
        configureImagePopup.SetActive(false);
        configureImage.gameObject.SetActive(false);
    }

    public void CloseConfigure()
    {
        content_Edit.enabled = true;
        configureImagePopup.SetActive(false);
        configureImage.gameObject.SetActive(false);
        BackHandler.Instance.AssignBackEvent(null);
    }

    public void OpenConfigure(VrData.ImageSlidePopup _currentImageSlidePopup)
    {
        content_Edit.enabled = false;
        currentImageSlidePopup = _currentImageSlidePopup;
        InitHandler();
        // The preview receives the working copy, so it shows unsaved edits.
        configureImage.InitHandler(imageSlidePopupCache);

        configureImagePopup.SetActive(true);
        configureImage.gameObject.SetActive(true);
        // Runs after both objects are active, because the preview starts its image coroutine from
        // here and Unity cannot start coroutines on inactive objects.
        SelectSlide(currentIndex);

        BackHandler.Instance.AssignBackEvent(CloseConfigure);
    }

    private void InitHandler()
    {
        imageSlidePopupCache = new VrData.ImageSlidePopup();
        imageSlidePopupCache.CopyData(currentImageSlidePopup);
        currentIndex = 0;
        input_Title.text = imageSlidePopupCache.content.title;
        SpawnAllSlideNumber();
    }

    private void SelectSlide(int index)
    {
        // Clears the old highlight before currentIndex changes; the bounds check covers a list
        // rebuilt shorter.
        SlideNumber[] slideNumberList = slideNumberContent.GetComponentsInChildren<SlideNumber>();
        if (slideNumberList.Length > currentIndex)
        {
            slideNumberList[currentIndex].Deselect();
        }

        currentIndex = index;
        // Needs at least one slide and an index inside the list.
        input_Caption.text = imageSlidePopupCache.content.slides[currentIndex].caption;
        input_ImageUrl.text = Path.GetFileName(imageSlidePopupCache.content.slides[currentIndex].imgUrl);
        configureImage.SelectSlide(currentIndex);

        slideNumberList[currentIndex].Select();
    }

    public void OnTitleFieldEdit()
    {
        imageSlidePopupCache.content.title = input_Title.text;
        // Re-selecting the current slide refreshes the fields and preview from the working copy.
        SelectSlide(currentIndex);
        configureImage.UpdateTitle(input_Title.text);
    }

    public void OnCaptionFieldEdit()
    {
        imageSlidePopupCache.content.slides[currentIndex].caption = input_Caption.text;
        configureImage.UpdateCaption(input_Caption.text);
    }

    public void AddImage()
    {
        FileManager.Instance.OpenFile(FileType.image_video, AddImageDone);
    }

    public void AddImageDone(string url)
    {
        FileInfo imageFile = new FileInfo(url);

        // Files over 1,000,000 bytes are refused with a message, and the slide keeps its previous
        // image.
        if (imageFile.Length > 1000000)  // Limit 1MB
        {
            MessageHandler.Instance.ActivePanel("Max file size is 1MB", null);
        }
        else
        {
            // The slide stores the full path unchanged; only the displayed file name has its
            // spaces stripped.
            imageSlidePopupCache.content.slides[currentIndex].imgUrl = url;
            string copyImage = url.Replace(" ", "");
            input_ImageUrl.text = Path.GetFileName(copyImage);
            configureImage.UpdateImageUrl();
        }
    }

    public void OnSave()
    {
        // Copies the working data into the original popup, then updates the title on the current
        // hotspot object held in shared static data.
        currentImageSlidePopup.CopyData(imageSlidePopupCache);
        StaticData.currentHotspotObj.UpdateTitle(imageSlidePopupCache.content.title);
        CloseConfigure();
    }

    #region SLIDE NUMBER COMPONENT
    private void SpawnSlideNumber(int index)
    {
        Transform newObj = slideNumberPool.GetObjectFromPool().transform;
        newObj.SetParent(slideNumberContent);
        newObj.localScale = Vector3.one;
        newObj.localPosition = Vector3.zero;
        newObj.SetAsLastSibling();
        SlideNumber slideNumber = newObj.GetComponent<SlideNumber>();
        // Each button gets its index and SelectSlide as its click action.
        slideNumber.InitObj(index, SelectSlide);
        slideNumber.Deselect();
    }

    public void SpawnAllSlideNumber()
    {
        ResetAllSlideNumber();
        for (int i = 0; i < imageSlidePopupCache.content.slides.Count; i++)
        {
            SpawnSlideNumber(i);
        }
    }

    private void ResetAllSlideNumber()
    {
        SlideNumber[] slideNumberList = slideNumberContent.GetComponentsInChildren<SlideNumber>();

        for (int i = 0; i < slideNumberList.Length; i++)
        {
            slideNumberPool.AddObjectToPool(slideNumberList[i].gameObject);
        }
    }

    public void AddNewSlide()
    {
        VrData.ImageSlide imageSlide = new VrData.ImageSlide();
        // The new slide is appended, given a button and selected at once.
        imageSlidePopupCache.content.slides.Add(imageSlide);
        int lastIndex = imageSlidePopupCache.content.slides.Count - 1;
        SpawnSlideNumber(lastIndex);
        SelectSlide(lastIndex);
    }

    public void DeleteCurrentSlide()
    {
        // At least one slide always remains, so the fields and preview still have a slide to show.
        if (imageSlidePopupCache.content.slides.Count > 1)
        {
            imageSlidePopupCache.content.slides.RemoveAt(currentIndex);
            SpawnAllSlideNumber();
            // Selection moves to the preceding slide, or stays at 0 when the first was removed:
            // deleting index 2 of 4 selects index 1.
            SelectSlide((currentIndex == 0) ? currentIndex : currentIndex - 1);
        }
    }
    #endregion
}

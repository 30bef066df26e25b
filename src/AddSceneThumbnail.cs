/*
 * Switches a thumbnail button between an enabled and a greyed-out look, depending on whether the
 * session holds a non-empty project data name, and raises help events for its info marker.
 * RefreshStatus chooses between EnableButton and DisableButton, which set the same three images to
 * one shared colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddSceneThumbnail : MonoBehaviour
{
    [SerializeField] private Image stroke = null;
    [SerializeField] private Image button_Image = null;
    [SerializeField] private ButtonWithFx button = null;

    [SerializeField] private GameObject buttonInfo= null;
    [SerializeField] private GameEvent OnButtonInfoEnter = null;
    [SerializeField] private GameEvent OnButtonInfoExit = null;

    [SerializeField] private Image picture = null;

    [SerializeField] private Color disableColor = default;
    [SerializeField] private Color enableColor = default;

    public void RefreshStatus()
    {
        // A null or empty name counts as no project, so the button is disabled.
        if(!string.IsNullOrEmpty(SessionHandler.Instance.ProjectDataName))
        {
            EnableButton();
        }
        else
        {
            DisableButton();
        }
    }

    public void ActiveInfo(bool isActive)
    {
        if (isActive)
        {
            // Help index 2 and the marker's transform go into shared static data before the event
            // is raised, so listeners can read which help entry to show and where.
            StaticData.helpIndexCode = 2;
            StaticData.currentButtonTransform = buttonInfo.transform;
            OnButtonInfoEnter.Raise();
        }
        else
        {
            OnButtonInfoExit.Raise();
        }
    }

    public void EnableButton()
    {
        button.enabled = true;
        buttonInfo.SetActive(true);
        stroke.color = enableColor;
        button_Image.color = enableColor;
        picture.color = enableColor;
    }

    public void DisableButton()
    {
        button.enabled = false;
        // Mirror of EnableButton: the info marker is hidden and every image takes disableColor.
        buttonInfo.SetActive(false);
        stroke.color = disableColor;
        button_Image.color = disableColor;
        picture.color = disableColor;
    }

}

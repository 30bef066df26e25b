/*
 * Tab header that shows its body panel and applies highlight colours when selected, and hides the
 * body with muted colours when deselected.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComponentTab : MonoBehaviour
{
    [SerializeField] private GameObject body = null;

    [SerializeField] private Text textTitle = null;
    [SerializeField] private Image tab = null;
    [SerializeField] private Image icon = null;

    [SerializeField] private Color selectColor = default;
    [SerializeField] private Color deselectColor = default;
    [SerializeField] private Color tabColor = default;

    public void OnSelect()
    {
        body.SetActive(true);
        textTitle.color = selectColor;
        icon.color = selectColor;
        tab.color = tabColor;
    }

    public void OnDeselect()
    {
        body.SetActive(false);
        textTitle.color = deselectColor;
        icon.color = deselectColor;
        // The tab background becomes fully transparent rather than taking a deselect colour.
        tab.color = Color.clear;
    }

}

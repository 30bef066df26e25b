/*
 * Numbered slide chip: shows a 1-based label, highlights itself through its background, and
 * reports its 0-based index when clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SlideNumber : MonoBehaviour
{
    [SerializeField]
    private Text text;

    [SerializeField]
    private GameObject background;

    int index;

    event Action<int> OnClickEvent;
    public void InitObj(int _index, Action<int> _onClickEvent)
    {
        index = _index;
        // Assigned rather than added with +=, so a reused pooled chip drops its previous handler.
        OnClickEvent = _onClickEvent;
        text.text = (index + 1).ToString();
    }

    public void OnClickInvoke()
    {
        OnClickEvent?.Invoke(index);
    }

    public void Select()
    {
        background.SetActive(true);
    }

    public void Deselect()
    {
        background.SetActive(false);
    }
}

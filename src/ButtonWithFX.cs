/*
 * Extends the UI Button so that pressing and releasing it play sounds through the shared
 * AudioHandler, and hovering swaps the system cursor for a hover texture. Each override calls the
 * base handler first so normal button behavior keeps working, then does nothing more when the
 * button is not interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonWithFx : Button
{
    Texture2D cursor;

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        if (!interactable) return;

        AudioHandler.Instance.PlayButtonDown();
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        if (!interactable) return;

        AudioHandler.Instance.PlayButtonUp();
    }
    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        if (!interactable) return;
        // The texture is loaded from Resources on the first hover and reused after that.
        if (cursor == null) cursor = Resources.Load<Texture2D>("Textures/cursor_hover");
        Cursor.SetCursor(cursor, new Vector2(2, 0), CursorMode.Auto);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        if (!interactable) return;
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (!interactable) return;
        // Restores the default cursor when a hovered button is disabled, so the hover cursor is
        // not left in place.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

}

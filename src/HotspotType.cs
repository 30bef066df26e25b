using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public enum HotspotType
{
    Navigation,
    TextPopup,
    ImagePopup,
    VideoPopup
}

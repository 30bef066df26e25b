/*
 * Holds process-wide mutable state in static fields, letting scenes and components share values
 * such as the scene to load and the current hotspot.
 */
using UnityEngine;

public static class StaticData
{
    public static string vrDataPath;
    public static string sceneToLoad;
    public static float uploadProgress;
    public static int helpIndexCode;
    public static Transform currentButtonHotspotTransform;
    public static Transform currentButtonTransform;
    public static SceneThumbnail currentSceneThumbnail;
    public static HotspotObj currentHotspotObj;
}

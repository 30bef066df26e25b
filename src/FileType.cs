/*
 * Selects which extension filter FileManager applies to its file dialogs.
 */
using Crosstales.FB.Demo;
using UnityEngine;

public enum FileType
{
    image,
    video,
    image_video,
    audio
}

/*
 * Serializable data classes that mirror a published document record: categories, counters, and
 * image and audio entries that each hold only a directory. PublishAPI reads an upload response
 * into DocsClass to get its _id.
 */
using System;

[System.Serializable]
public class DocsClass
{
    public string[] category;
    public string description;
    public string username;
    public string projectDir;
    public string thumbnail;
    public string priority;
    public float downloadCount;
    public float viewCount;
    public DocsImage[] images;
    public DocsAudio[] audios;
    public string vr_data;
    public string createdAt;
    public string updateAt;
    public string _id;
    public string title;
    public string passcode;
    public string access_level;
    public string slug;
    public string __v;
}

[System.Serializable]
public class DocsImage
{
    public string directory;
}

[System.Serializable]
public class DocsAudio
{
    public string directory;
}

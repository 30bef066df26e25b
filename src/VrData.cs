/*
 * Describes a tour as nested serializable data: a root with unit name, background audio, map
 * texture and a list of rooms, each room holding its audio, navigation buttons, info points and
 * image and video slide popups. JsonUtility writes and reads this whole tree through
 * SessionHandler. The CopyData methods copy values into an existing instance, and the content
 * classes build new slide objects rather than sharing the source's.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "vr_data", menuName = "VR data")]
public class VrData : ScriptableObject
{
    public string unitName;
    public string bgm;
    public string mapTexture;
    public List<RoomComponent> roomList = new List<RoomComponent>();

    public void SetNew(string _unitName)
    {
        unitName = _unitName;
        bgm = "";
        mapTexture = "";
        // A fresh list replaces the old one, so references taken earlier from roomList no longer
        // follow it.
        roomList = new List<RoomComponent>();
    }

    [System.Serializable]
    public class RoomComponent
    {
        public string roomTexture;
        public string roomName;
        public string roomDescription;
        public Vector3 roomRotation;
        public Vector2 roomMapPosition;
        public List<RoomAudio> roomAudio = new List<RoomAudio>();
        public List<RoomButton> roomButton = new List<RoomButton>();
        public List<RoomInfo> roomInfo = new List<RoomInfo>();
        public List<ImageSlidePopup> imageSlidePopup = new List<ImageSlidePopup>();
        public List<VideoSlidePopup> videoSlidePopup = new List<VideoSlidePopup>();

        /// <summary>
        /// Texture, name, description, rotation, map position, audio, buttons and infos come from
        /// the source. The audio list is the same list object, while buttons and infos go into new
        /// lists that hold the same element objects; the slide popup lists start empty.
        /// </summary>
        public RoomComponent(RoomComponent room)
        {
            roomTexture = room.roomTexture;
            roomName = room.roomName;
            roomDescription = room.roomDescription;
            roomAudio = room.roomAudio;
            roomRotation = room.roomRotation;
            roomMapPosition = room.roomMapPosition;
            for (int i = 0; i < room.roomButton.Count; i++)
            {
                roomButton.Add(room.roomButton[i]);
            }
            for (int i = 0; i < room.roomInfo.Count; i++)
            {
                roomInfo.Add(room.roomInfo[i]);
            }
        }

        /// <summary>
        /// Declaring the copy constructor removes the implicit parameterless one; this restores
        /// plain new RoomComponent().
        /// </summary>
        public RoomComponent()
        {
        }
    }

    [System.Serializable]
    public class RoomButton
    {
        public int roomTargetIndex;
        public Vector3 buttonRotation;
        /// <summary>
        /// Field defaults are set when an object is constructed; values present in loaded JSON
        /// replace them.
        /// </summary>
        public string icon = "icon-1.png";
        public float size = 1;
        public bool hovered = true;
    }

    [System.Serializable]
    public class RoomInfo
    {
        public string title;
        public string audio;
        [TextArea]
        public string info;
        public Vector3 buttonRotation;
        public string icon = "icon-2.png";
        public float size = 1;
        public bool hovered = true;
    }

    [System.Serializable]
    public class VideoSlidePopup
    {
        public string icon = "icon-4.png";
        public float size = 1;
        public Vector3 iconRotation;
        public bool hovered = true;
        public VideoContent content = new VideoContent();

        /// <summary>
        /// Copies icon, size, rotation and content; hovered keeps this object's own value.
        /// </summary>
        public void CopyData(VideoSlidePopup dataCopy)
        {
            icon = dataCopy.icon;
            size = dataCopy.size;
            iconRotation = dataCopy.iconRotation;
            content.CopyData(dataCopy.content);
        }
    }

    [System.Serializable]
    public class ImageSlidePopup
    {
        public string icon = "icon-3.png";
        public float size = 1;
        public Vector3 iconRotation;
        public bool hovered = true;
        public ImageContent content = new ImageContent();

        public void CopyData(ImageSlidePopup dataCopy)
        {
            icon = dataCopy.icon;
            size = dataCopy.size;
            iconRotation = dataCopy.iconRotation;
            content.CopyData(dataCopy.content);
        }
    }

    [System.Serializable]
    public class RoomAudio
    {
        public string url;
        public float volume;
        public bool isLoop;
    }

    [System.Serializable]
    public class VideoContent
    {
        public string title;
        public List<VideoSlide> slides = new List<VideoSlide>();

        public void CopyData(VideoContent dataCopy)
        {
            // The target's slides are cleared first, so earlier slides never survive a copy.
            slides.Clear();
            title = dataCopy.title;

            // An empty source still yields one blank slide, so copied content always has at least
            // one slide.
            if (dataCopy.slides.Count == 0)
            {
                VideoSlide slide = new VideoSlide();
                slides.Add(slide);
            }
            else
            {
                for (int i = 0; i < dataCopy.slides.Count; i++)
                {
                    // Each slide is a new object with its strings copied, so editing the copy
                    // leaves the source slide unchanged.
                    VideoSlide slide = new VideoSlide();
                    slide.description = dataCopy.slides[i].description;
                    slide.videoURL = dataCopy.slides[i].videoURL;
                    slide.videoId = dataCopy.slides[i].videoId;
                    slides.Add(slide);
                }
            }
        }
    }

    [System.Serializable]
    public class VideoSlide
    {
        public string description;
        public string videoURL;
        public string videoId;
    }

    [System.Serializable]
    public class ImageContent
    {
        public string title;
        public List<ImageSlide> slides = new List<ImageSlide>();

        public void CopyData(ImageContent dataCopy)
        {
            // Same rule as the video copy: the target is cleared, an empty source gives one blank
            // slide, and otherwise caption and imgUrl are copied into new slide objects.
            slides.Clear();
            title = dataCopy.title;

            if (dataCopy.slides.Count == 0)
            {
                ImageSlide slide = new ImageSlide();
                slides.Add(slide);
            }
            else
            {
                for (int i = 0; i < dataCopy.slides.Count; i++)
                {
                    ImageSlide slide = new ImageSlide();
                    slide.caption = dataCopy.slides[i].caption;
                    slide.imgUrl = dataCopy.slides[i].imgUrl;
                    slides.Add(slide);
                }
            }
        }
    }

    [System.Serializable]
    public class ImageSlide
    {
        /// <summary>
        /// SetImageSlideData rewrites this to the slide-folder form and may delete image files that
        /// no slide names here.
        /// </summary>
        public string imgUrl;
        public string caption;
    }

    [System.Serializable]
    public class VideoId
    {
        public string url;
    }

}

/*
 * Builds the Start, Loading and Main scenes in code, as their scene files would: the objects, the
 * components, the references between the project's components, the pools with their prefabs, the
 * few layout values the code measures against, and the GameEventListeners. Every other serialized
 * field is filled by the engine at scene load.
 */
using System;
using System.Collections.Generic;
using Crosstales.FB.Demo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Holds no state of its own. Each builder creates objects through the helpers below, which put a
/// new GameObject under the given parent, or at the root when the parent is null.
/// </summary>
public static class SceneSetup
{
    /// <summary>
    /// The builders are passed here, not called; each one runs only when Scenes invokes it for its
    /// scene.
    /// </summary>
    public static void Register()
    {
        Scenes.Register("Start", BuildStart);
        Scenes.Register("Loading", BuildLoading);
        Scenes.Register("Main", BuildMain);
    }

    /// <summary>
    /// The Start scene: StartManager, the objects shared with Main, then the login and register
    /// handlers, each wired to its own API component.
    /// </summary>
    static void BuildStart()
    {
        Add<StartManager>();
        AddSessionObjects();

        LoginHandler loginHandler = Add<LoginHandler>();
        Set(loginHandler, "loginAPI", Add<LoginAPI>());

        RegisterHandler registerHandler = Add<RegisterHandler>();
        Set(registerHandler, "registerAPI", Add<RegisterAPI>());
        // Each input gets a RegisterField child under the handler, named exactly as the field it
        // fills.
        foreach (string field in new[] { "inputUsername", "inputEmail", "inputPassword", "inputConfirmPassword" })
        {
            Set(registerHandler, field, Add<RegisterField>(field, registerHandler.transform));
        }
        registerHandler.redColor = Color.red;
        registerHandler.defaultColor = Color.grey;
    }

    /// <summary>
    /// The Loading scene holds only its manager and none of the shared session objects.
    /// </summary>
    static void BuildLoading()
    {
        Add<LoadingManager>();
    }

    /// <summary>
    /// The Main scene: the player and camera, the sphere with its degree guide, the shared objects,
    /// the handlers with their pools, and then GameEventListeners that bind events to methods of
    /// the handlers built above.
    /// </summary>
    static void BuildMain()
    {
        Transform player = new GameObject("Player").transform;
        // The camera is a child of Player, so whatever moves the player transform moves the camera
        // too; the MainCamera tag is what Camera.main looks for.
        Camera mainCamera = Add<Camera>("Main Camera", player);
        mainCamera.tag = "MainCamera";
        mainCamera.fieldOfView = 60;

        Transform spherePivot = new GameObject("SpherePivot").transform;
        MeshRenderer sphere = Add<MeshRenderer>("Sphere", spherePivot);
        sphere.gameObject.layer = 8;
        // A collider of radius 10 lets physics queries hit the sphere.
        sphere.gameObject.AddComponent<SphereCollider>().radius = 10;

        DegreeGuide degreeGuide = Add<DegreeGuide>("DegreeGuide", spherePivot);
        // The degree guide starts inactive; the hotspot enter and exit listeners below call
        // SetDegreeGuide with true and with false.
        degreeGuide.gameObject.SetActive(false);
        GameObject pivotDegree = Prefab<PivotDegree>().gameObject;
        // Each image list holds the single child built here under the prefab.
        Set(pivotDegree.GetComponent<PivotDegree>(), "verticalImage", new List<GameObject> { Child("verticalImage", pivotDegree.transform) });
        Set(pivotDegree.GetComponent<PivotDegree>(), "horizontalImage", new List<GameObject> { Child("horizontalImage", pivotDegree.transform) });
        Set(degreeGuide, "degreePivotPool", Pool(pivotDegree));

        MainManager mainManager = Add<MainManager>();
        Set(mainManager, "degreeGuide", degreeGuide.gameObject);
        AddSessionObjects();
        // Built like the session message boxes, with the same messageText and messageRect
        // children.
        MessageBox(Add<ConfirmationHandler>());
        Add<FileManager>();
        Add<CryptoHandler>();
        Add<FadeEffect>();

        MainHandler mainHandler = Add<MainHandler>();
        Set(mainHandler, "sceneComponentTab", Tab("sceneComponentTab", mainHandler.transform));
        Set(mainHandler, "hotspotComponentTab", Tab("hotspotComponentTab", mainHandler.transform));
        // These are two separate children that share one name, so they cannot be told apart by
        // name.
        Set(mainHandler, "content_Edit", new List<GameObject> { Child("content_Edit", mainHandler.transform), Child("content_Edit", mainHandler.transform) });

        AddSceneThumbnail addSceneThumbnail = Add<AddSceneThumbnail>();
        Set(addSceneThumbnail, "button", Add<ButtonWithFx>("button", addSceneThumbnail.transform));
        addSceneThumbnail.transform.position = new Vector3(160, 100, 0);
        Set(addSceneThumbnail, "enableColor", Color.white);
        Set(addSceneThumbnail, "disableColor", Color.grey);

        ProjectHandler projectHandler = Add<ProjectHandler>();
        Set(projectHandler, "addSceneThumbnail", addSceneThumbnail);
        Set(projectHandler, "projectRecentPool", Pool(Prefab<ProjectRecentObj>().gameObject));
        // A 500-high list over a 50-high row leaves room for ten rows.
        Set(projectHandler, "projectRecentListRect", Rect("projectRecentListRect", projectHandler.transform, 600, 500));
        Set(projectHandler, "projectRecentObjRect", Rect("projectRecentObjRect", projectHandler.transform, 600, 50));

        SceneListHandler sceneListHandler = Add<SceneListHandler>();
        Set(sceneListHandler, "sceneRoomPool", Pool(Prefab<SceneThumbnail>().gameObject));

        SceneComponentHandler sceneComponentHandler = Add<SceneComponentHandler>();
        Set(sceneComponentHandler, "audioComponentPool", Pool(Prefab<AudioComponentObj>().gameObject));
        Set(sceneComponentHandler, "playerTransform", player);
        sceneComponentHandler.transform.position = new Vector3(1760, 800, 0);

        HotspotComponentHandler hotspotComponentHandler = Add<HotspotComponentHandler>();
        Set(hotspotComponentHandler, "hotspotPool", Pool(Prefab<HotspotObj>().gameObject));
        // This is created under the sphere pivot rather than the handler, so whatever is put under
        // it follows the pivot's transform.
        Set(hotspotComponentHandler, "hotspotButtonContent", Child("hotspotButtonContent", spherePivot).transform);
        Set(hotspotComponentHandler, "hotspotButtonPool", Pool(HotspotButtonPrefab()));
        Set(hotspotComponentHandler, "playerTransform", player);
        Set(hotspotComponentHandler, "camTransform", mainCamera.transform);
        hotspotComponentHandler.transform.position = new Vector3(1760, 600, 0);

        HotspotDragHandler hotspotDragHandler = Add<HotspotDragHandler>();
        VrDataHandler vrDataHandler = Add<VrDataHandler>();

        AudioLibraryHandler audioLibraryHandler = Add<AudioLibraryHandler>();
        AudioLibraryObj audioLibraryObj = Prefab<AudioLibraryObj>();
        // The color is set on the prefab itself before the pool receives it.
        Set(audioLibraryObj, "selectedColor", new Color(0.2f, 0.4f, 0.8f));
        Set(audioLibraryHandler, "audioLibraryObjPool", Pool(audioLibraryObj.gameObject));

        SphereEditModeHandler sphereEditModeHandler = Add<SphereEditModeHandler>();
        sphereEditModeHandler.sphereRend = sphere;
        sphereEditModeHandler.spherePivot = spherePivot;

        VrVideoHandler vrVideoHandler = Add<VrVideoHandler>();
        // An AudioSource is added on the handler's own object; no field is set to it here.
        vrVideoHandler.gameObject.AddComponent<AudioSource>();

        ConfigRoomInfoPopup configRoomInfoPopup = Add<ConfigRoomInfoPopup>();
        // Passing null builds the popup's config at the root; HotspotButtonPrefab builds another
        // set under the button.
        Set(configRoomInfoPopup, "configureRoomInfo", ConfigRoomInfo(null));

        ConfigImagePopup configImagePopup = Add<ConfigImagePopup>();
        Set(configImagePopup, "configureImage", ConfigImage(null));
        // Each popup gets its own SlideNumber prefab and pool; the prefab is built twice, once for
        // each pool.
        Set(configImagePopup, "slideNumberPool", Pool(Prefab<SlideNumber>().gameObject));

        ConfigVideoPopup configVideoPopup = Add<ConfigVideoPopup>();
        Set(configVideoPopup, "configureVideo", ConfigVideo(null));
        Set(configVideoPopup, "slideNumberPool", Pool(Prefab<SlideNumber>().gameObject));

        VideoAPI videoAPI = Add<VideoAPI>();
        // VIDEO_API_URL replaces the URL only when it is set; otherwise the component's own value
        // stays.
        videoAPI.videoApiUrl = Environment.GetEnvironmentVariable("VIDEO_API_URL") ?? videoAPI.videoApiUrl;

        Add<PreviewHandler>();

        PublishPopupHandler publishPopupHandler = Add<PublishPopupHandler>();
        PublishAPI publishAPI = Add<PublishAPI>();
        Set(publishPopupHandler, "publishAPI", publishAPI);
        publishPopupHandler.transform.position = new Vector3(960, 540, 0);
        Set(publishPopupHandler, "categoryList", new List<string> { "Education", "Tourism", "Property", "Culture" });
        // The handler and the API each hold a reference to the other.
        Set(publishAPI, "publishPopupHandler", publishPopupHandler);
        Add<PublishProgressHandler>();

        TourUrl tourUrl = Add<TourUrl>();
        Text urlText = Add<Text>("urlText", tourUrl.transform);
        Set(tourUrl, "urlText", urlText);
        Set(tourUrl, "tourComponentList", new List<GameObject> { urlText.gameObject, Child("buttonCopy", tourUrl.transform) });

        CameraAreaViewer cameraAreaViewer = Add<CameraAreaViewer>();
        cameraAreaViewer.cam = mainCamera;
        cameraAreaViewer.player = player;
        // A negative sizeDelta of -640 by -120 makes a stretched rect that much smaller than its
        // parent's span.
        cameraAreaViewer.area_Viewer = Rect("area_Viewer", cameraAreaViewer.transform, -640, -120);

        InputSwipe inputSwipe = Add<InputSwipe>();
        InputPinch inputPinch = Add<InputPinch>();
        SvrCameraHandler svrCameraHandler = Add<SvrCameraHandler>();
        svrCameraHandler.vrCam = mainCamera;
        // The camera handler reads the swipe and pinch values that these two components refresh
        // each frame.
        svrCameraHandler.inputSwipe = inputSwipe;
        svrCameraHandler.inputPinch = inputPinch;

        RotateHelp rotateHelp = Add<RotateHelp>();
        Set(rotateHelp, "objList", new List<GameObject> { Child("helpHotspot", rotateHelp.transform), Child("helpScene", rotateHelp.transform), Child("helpAddScene", rotateHelp.transform), Child("helpPublish", rotateHelp.transform) });

        Add<ScreenshotForSample>();

        // There is one listener per event. UnityEvent runs the responses in the order they were
        // added, so on OnResetProject the data handler resets first.
        Listen("OnResetProject", vrDataHandler.ResetAllData, sceneListHandler.ResetAllData, sceneComponentHandler.ResetAllData, hotspotComponentHandler.ResetAllData, audioLibraryHandler.ResetAllData);
        Listen("OnSelectThumbnail", sceneComponentHandler.OnSelectThumbnail, hotspotComponentHandler.OnSelectThumbnail);
        Listen("OnActiveMain", sceneComponentHandler.OnMain, cameraAreaViewer.SetMainMode);
        // Same responses as OnActiveMain: the edit view uses the main mode too.
        Listen("OnActiveEdit", sceneComponentHandler.OnMain, cameraAreaViewer.SetMainMode);
        Listen("OnActivePreview", sceneComponentHandler.OnPreview, cameraAreaViewer.SetPreviewMode);
        Listen("OnWelcomePanel", addSceneThumbnail.RefreshStatus, tourUrl.ResetText);
        // These three events refresh the add-scene button and update the tour URL, whereas
        // OnWelcomePanel resets the URL text.
        foreach (string eventName in new[] { "OnEditPanel", "OnReadProjectData", "OnWriteProjectData" })
        {
            Listen(eventName, addSceneThumbnail.RefreshStatus, tourUrl.UpdateText);
        }
        Listen("OnButtonInfoEnter", rotateHelp.SetActive);
        Listen("OnButtonInfoExit", rotateHelp.SetDisable);
        // Lambdas wrap the calls that take an argument, because a UnityAction takes none.
        Listen("OnButtonHotspotEnter", () => mainManager.SetDegreeGuide(true));
        Listen("OnButtonHotspotExit", () => mainManager.SetDegreeGuide(false));
        Listen("OnButtonHotspotDrag", hotspotDragHandler.OnHotspotDrag);
        Listen("OnVideoPrepareInit", () => configVideoPopup.SetButtonSaveInteract(false));
        Listen("OnVideoPrepareDone", () => configVideoPopup.SetButtonSaveInteract(true));
    }

    /// <summary>
    /// Objects that both Start and Main add: URL, session, loader, the back, panel and audio
    /// singletons, versioning, and the three message boxes.
    /// </summary>
    static void AddSessionObjects()
    {
        ServerUrlHandler serverUrlHandler = Add<ServerUrlHandler>();
        serverUrlHandler.urlType = ServerUrlHandler.UrlType.prod;
        // urlType is fixed to prod; CONFIG_URL replaces configUrl only when it is set.
        serverUrlHandler.configUrl = Environment.GetEnvironmentVariable("CONFIG_URL") ?? serverUrlHandler.configUrl;
        Add<SessionHandler>();
        Add<SceneLoader>();
        Add<BackHandler>();
        Add<PanelHandler>();
        Add<AudioHandler>();
        Add<TextVersioning>();

        ToastMessageHandler toast = Add<ToastMessageHandler>();
        Set(toast, "panel", Add<Image>("panel", toast.transform).gameObject);
        Set(toast, "colorCorrect", new Color(0.2f, 0.7f, 0.3f));
        Set(toast, "colorFalse", Color.red);
        MessageBox(toast);
        MessageBox(Add<MessageHandler>());
        MessageBox(Add<ProcessNotifHandler>());
    }

    /// <summary>
    /// Both children are 600 by 60. MessageHandler takes messageRect's 60 as its default height, so
    /// a three-row message makes the rect 180 high.
    /// </summary>
    static void MessageBox(MonoBehaviour handler)
    {
        Set(handler, "messageText", Rect("messageText", handler.transform, 600, 60).gameObject.AddComponent<Text>());
        Set(handler, "messageRect", Rect("messageRect", handler.transform, 600, 60));
    }

    /// <summary>
    /// Builds a tab with an inactive body, a transparent tab Image and its three colors; no body
    /// shows until something activates it.
    /// </summary>
    static ComponentTab Tab(string name, Transform parent)
    {
        ComponentTab tab = Add<ComponentTab>(name, parent);
        GameObject body = Child("body", tab.transform);
        body.SetActive(false);
        Set(tab, "body", body);
        Image tabImage = Add<Image>("tab", tab.transform);
        tabImage.color = Color.clear;
        Set(tab, "tab", tabImage);
        Set(tab, "selectColor", new Color(0.2f, 0.4f, 0.8f));
        Set(tab, "deselectColor", Color.white);
        Set(tab, "tabColor", Color.white);
        return tab;
    }

    /// <summary>
    /// The button prefab carries its own room-info, image and video configs and its three listeners
    /// as children, so they belong to the prefab's hierarchy, not to the scene root.
    /// </summary>
    static GameObject HotspotButtonPrefab()
    {
        HotspotButton hotspotButton = Prefab<HotspotButton>();
        Set(hotspotButton, "configureRoomInfo", ConfigRoomInfo(hotspotButton.transform));
        Set(hotspotButton, "configureImage", ConfigImage(hotspotButton.transform));
        Set(hotspotButton, "configureVideo", ConfigVideo(hotspotButton.transform));
        Listen("OnActiveMain", hotspotButton.transform, hotspotButton.OnMain);
        Listen("OnActiveEdit", hotspotButton.transform, hotspotButton.OnMain);
        Listen("OnActivePreview", hotspotButton.transform, hotspotButton.OnPreview);
        return hotspotButton.gameObject;
    }

    static ConfigRoomInfo ConfigRoomInfo(Transform parent)
    {
        ConfigRoomInfo configRoomInfo = Add<ConfigRoomInfo>("configureRoomInfo", parent);
        // canvasInfo is 600 by 380, and textInfo inside it is 520 by 20.
        configRoomInfo.canvasInfo = Rect("canvasInfo", configRoomInfo.transform, 600, 380).gameObject;
        configRoomInfo.textInfo = Rect("textInfo", configRoomInfo.canvasInfo.transform, 520, 20).gameObject.AddComponent<Text>();
        return configRoomInfo;
    }

    static ConfigImage ConfigImage(Transform parent)
    {
        ConfigImage configImage = Add<ConfigImage>("configureImage", parent);
        Set(configImage, "textVerticalFitter", Caption(configImage));
        return configImage;
    }

    static ConfigVideo ConfigVideo(Transform parent)
    {
        ConfigVideo configVideo = Add<ConfigVideo>("configureVideo", parent);
        Set(configVideo, "textVerticalFitter", Caption(configVideo));
        return configVideo;
    }

    /// <summary>
    /// Adds a 520 by 20 caption Text with a TextVerticalFitter pointing at it, assigns the caption
    /// to the config and returns the fitter. The height of 20 is only a start, because SetText
    /// resizes the height.
    /// </summary>
    static TextVerticalFitter Caption(MonoBehaviour config)
    {
        Text caption = Rect("caption", config.transform, 520, 20).gameObject.AddComponent<Text>();
        TextVerticalFitter textVerticalFitter = caption.gameObject.AddComponent<TextVerticalFitter>();
        Set(textVerticalFitter, "text", caption);
        Set(config, "caption", caption);
        return textVerticalFitter;
    }

    /// <summary>
    /// Creates a new root object named after the type; for example, Add&lt;LoginAPI&gt;() makes one
    /// called LoginAPI.
    /// </summary>
    static T Add<T>() where T : Component
    {
        return Add<T>(typeof(T).Name, null);
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Child(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Unlike Add, the object comes from Scenes.Prefab, keyed by the type's name.
    /// </summary>
    static T Prefab<T>() where T : Component
    {
        return Scenes.Prefab(typeof(T).Name).AddComponent<T>();
    }

    static GameObject Child(string name, Transform parent)
    {
        GameObject gameObject = new GameObject(name);
        // Passing false keeps the local position, rotation and scale, so the new child sits at its
        // parent's origin.
        gameObject.transform.SetParent(parent, false);
        return gameObject;
    }

    static RectTransform Rect(string name, Transform parent, float width, float height)
    {
        // The cast needs a RectTransform; the engine here gives GameObjects one, as Cloner's casts
        // also assume.
        RectTransform rectTransform = (RectTransform)Child(name, parent).transform;
        rectTransform.sizeDelta = new Vector2(width, height);
        return rectTransform;
    }

    static ObjectPool Pool(GameObject prefab)
    {
        // The pool sits on its own root object, named after the prefab with Pool appended.
        ObjectPool pool = Add<ObjectPool>(prefab.name + "Pool", null);
        pool.objectPrefab = prefab;
        return pool;
    }

    static void Listen(string eventName, params UnityAction[] responses)
    {
        Listen(eventName, null, responses);
    }

    static void Listen(string eventName, Transform parent, params UnityAction[] responses)
    {
        GameEventListener listener = Add<GameEventListener>(eventName + "Listener", parent);
        // The GameEvent asset is loaded through Resources by the event's name, and a fresh
        // UnityEvent receives the responses in the order passed.
        listener.Event = Resources.Load<GameEvent>(eventName);
        listener.Response = new UnityEvent();
        foreach (UnityAction response in responses)
        {
            listener.Response.AddListener(response);
        }
    }

    /// <summary>
    /// Fields are named by string, so renaming one in its class is not caught by the compiler.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        Scenes.Set(target, field, value);
    }
}

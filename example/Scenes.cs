// The engine's part of the start: builds the objects that the menu scene and the free book's AR scene
// hold (engine scenes are not written) and wires each button to the method its scene wires it to.
using System;
using System.IO;
using CrazyMinnow.SALSA;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vuforia;
using Image = UnityEngine.UI.Image;

public static class Scenes
{
    /// <summary>
    /// This ID is also the scene name Program registers for the panda scene.
    /// </summary>
    public const string FreeBookID = "mb_panda";
    public const string PaidBookID = "mb_zoo";

    /// <summary>The content server: CONTENT_SERVER, else stubs/server beside the build's checkout, as a file URL.</summary>
    public static string ServerURL()
    {
        var url = Environment.GetEnvironmentVariable("CONTENT_SERVER");
        // A trailing slash is added when missing, so paths can be appended directly.
        if (!string.IsNullOrEmpty(url)) return url.EndsWith("/") ? url : url + "/";
        // Walks up from the build folder, one parent at a time, until some ancestor holds
        // stubs/server. The folder is returned as a file URL with a trailing slash. If no ancestor
        // has it, the walk ends at the root and throws.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "stubs", "server")))
                return new Uri(Path.Combine(dir.FullName, "stubs", "server") + "/").AbsoluteUri;
        throw new DirectoryNotFoundException("stubs/server");
    }

    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // worldPositionStays is false, so the new object keeps its local values relative to the
        // parent.
        if (parent) go.transform.SetParent(parent, false);
        // Activation comes after parenting, so an object built inactive stays hidden and does not
        // start until code shows it.
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    public static Button Btn(string name, Transform parent, Action onClick, bool active = true)
    {
        var b = Add<Button>(name, parent, active);
        // The listener calls the given delegate each time the button is clicked.
        b.onClick.AddListener(() => onClick());
        return b;
    }

    public static Text Label(string name, Transform parent, bool localized = false)
    {
        var t = Add<Text>(name, parent);
        // Only localized labels get a Localize component; the password panel reads theirs back
        // below.
        if (localized) t.gameObject.AddComponent<Localize>();
        return t;
    }

    static InputField Field(string name, Transform parent, out Text text)
    {
        var f = Add<InputField>(name, parent);
        // The field's text child is named after the field plus "Text" and becomes its
        // textComponent. It is handed back through text for callers such as the year field.
        text = Label(name + "Text", f.transform);
        f.textComponent = text;
        return f;
    }

    /// <summary>A private [SerializeField] as the scene file sets it.</summary>
    public static void SetSerialized(object target, string field, object value)
    {
        // Looks the field up by exact name among the object's non-public instance fields. A name
        // that does not match gives no field, and SetValue then throws.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Panels start inactive and carry an Animator that BooksManager is given to drive.
    /// </summary>
    static Animator Panel(string name, Transform parent) { return Add<Animator>(name, parent, false); }

    /// <summary>Calls a method by name on its target when its object is shown, as the panel's opening animation would.</summary>
    public class AnimationEventOnShow : MonoBehaviour
    {
        public GameObject target;
        public string method;
        /// <summary>
        /// OnEnable runs on every activation, so the message is sent each time the object is shown,
        /// not just once.
        /// </summary>
        void OnEnable() { target.SendMessage(method); }
    }

    /// <summary>The menu scene: the catalog with a free DLC book and a paid book, and the download layer.</summary>
    public static void BuildMenu()
    {
        var canvas = Add<Canvas>("Canvas").transform;
        var events = Add<EventSystem>("EventSystem");

        Add<CustomPlayerSettings>("PlayerSettings");
        var keys = Add<KeysController>("KeysController");
        var collection = Add<BooksCollection>("BooksCollection");
        // Both catalog books are listed by ID with their code counts and printable download links.
        collection.items = new[]
        {
            new CollectionItem { id = FreeBookID, isBook = true, codeCount = 6, downloadLink = "https://example.com/books/panda.pdf" },
            new CollectionItem { id = PaidBookID, isBook = true, codeCount = 8, downloadLink = "https://example.com/books/zoo.pdf" },
        };

        // Kept across scenes (DontDestroyOnLoad): a second copy, built on coming back, removes itself.
        var dlc = Obj("DLC", null, false);
        // The DLC object was built inactive, so these components are configured before their Awake
        // and OnEnable run at the SetActive(true) below.
        var init = dlc.AddComponent<DLCInitialization>();
        // Both URL fields point at the same content server.
        init.baseURLHTTP = ServerURL();
        init.baseURLServer = ServerURL();
        init.systemVersion = "1";
        dlc.AddComponent<DLCContentManager>();
        var analog = dlc.AddComponent<DLCLanguageAnalog>();
        // Kazakh and Armenian speech fall back to Russian.
        analog.DLCLanguageAnalogs = new[]
        {
            new LanguageAnalog { originalLanguageCode = "kk", analogLanguageCodeForSpeech = "ru" },
            new LanguageAnalog { originalLanguageCode = "hy", analogLanguageCodeForSpeech = "ru" },
        };
        dlc.SetActive(true);
        var getter = Add<DLCComponentGetter>("DLCComponentGetter");
        // The file error view lives under the canvas and starts hidden.
        getter.fileErrorObject = Obj("FileError", canvas, false);

        var manager = Obj("BooksManager", canvas);
        var screens = manager.AddComponent<ScreenManager>();
        var books = manager.AddComponent<BooksManager>();
        books.menuEventSystem = events;

        var catalog = Panel("CatalogPanel", canvas);
        // The catalog is the panel ScreenManager opens first.
        screens.initiallyOpen = catalog;
        // The OK button hides the error and returns to the catalog.
        Btn("FileErrorOK", getter.fileErrorObject.transform, () => { getter.fileErrorObject.SetActive(false); screens.OpenPanel(catalog); });
        books.catalogAnimator = catalog;
        var list = catalog.transform;
        books.frameImage = Add<Image>("Frame", list, false);
        books.placeToSetPages = Add<Image>("Preview", list);
        books.placeToSetTitle = Label("Title", list, true);
        books.placeToSetDescription = Label("Description", list, true);

        var free = Add<BookInfo>("FreeBook", list);
        free.bookID = FreeBookID; free.productTitleID = "book_panda_title"; free.productDescriptionID = "book_panda_desc";
        // The free book needs no purchase but still needs its bundles downloaded.
        free.isFree = true; free.isNeedDownload = true;
        free.buyURL = ""; free.buyIAPid = ""; free.downloadURL = "https://example.com/books/panda.pdf";
        // Its speech is in a separate bundle from its prefabs.
        free.bundlesToLoadParametres = new BundlesToLoadParametres { prefabsBundleName = "panda", speechBundleName = "panda_speech", isSpeechDifferentBundle = true };
        free.supportedLanguages = new LanguageSupport();
        // Tapping a book in the list loads its details into the catalog's shared title,
        // description and preview.
        free.gameObject.AddComponent<Button>().onClick.AddListener(() => books.LoadBookInfo(free));

        var paid = Add<BookInfo>("PaidBook", list);
        paid.bookID = PaidBookID; paid.productTitleID = "book_zoo_title"; paid.productDescriptionID = "book_zoo_desc";
        // The paid book carries a store link and an in-app purchase ID and uses default bundle
        // parameters.
        paid.buyURL = "https://example.com/store/zoo"; paid.buyIAPid = "com.example.colouring.zoo"; paid.downloadURL = "https://example.com/books/zoo.pdf";
        paid.bundlesToLoadParametres = new BundlesToLoadParametres();
        paid.supportedLanguages = new LanguageSupport();
        paid.gameObject.AddComponent<Button>().onClick.AddListener(() => books.LoadBookInfo(paid));

        books.startButton = Btn("StartButton", list, books.StartBook).gameObject;
        books.buyButton = Btn("BuyButton", list, books.CheckKids).gameObject;
        // The restore button starts hidden and does nothing when clicked.
        books.restoreButton = Btn("RestoreButton", list, () => { }, false).gameObject;
        var downloadBundle = Btn("DownloadBundleButton", list, books.DownloadSceneBundle);
        books.downloadSceneBundleButton = downloadBundle.gameObject;
        books.downloadIconOfButton = Obj("DownloadIcon", downloadBundle.transform);
        books.downloadProgressOfButton = Obj("DownloadProgress", downloadBundle.transform, false);
        // The progress slider and label sit under the button's progress object, which starts
        // hidden while the download icon shows.
        getter.sliderForSceneLoadingProgress = Add<Slider>("ProgressSlider", books.downloadProgressOfButton.transform);
        getter.labelForSceneLoadingProgress = Label("ProgressLabel", books.downloadProgressOfButton.transform);
        // OpenURL(true) is wired to the download button and OpenURL(false) to the print button.
        books.downloadButton = Btn("DownloadButton", list, () => books.OpenURL(true)).gameObject;
        books.printButton = Btn("PrintButton", list, () => books.OpenURL(false)).gameObject;
        books.errorDownloadBook = Obj("DownloadError", list, false);
        books.errorFreeSpace = Obj("SpaceError", list, false);
        var purchaser = Add<AppPurchaser>("Purchaser", list);
        purchaser.priceLabel = Label("Price", purchaser.transform);
        // BooksManager gets both the purchaser and the key controller built above.
        books.m_Purchaser = purchaser;
        books.m_KeysController = keys;

        var password = Panel("PasswordPanel", canvas);
        books.passwordAnimator = password;
        books.passwordRaycaster = password.gameObject.AddComponent<GraphicRaycaster>();
        books.passwordTitle = Label("PasswordTitle", password.transform, true).GetComponent<Localize>();
        books.errorLabel = Label("PasswordError", password.transform, true).GetComponent<Localize>();
        books.bookTitleInPasswordWindow = Label("PasswordBookTitle", password.transform, true);
        // The field's text child is not needed here, so it is discarded.
        books.inputLabel = Field("CodeField", password.transform, out _);
        books.passwordForm = Add<PasswordFormController>("PasswordForm", password.transform);
        // The password form reads the same code field that BooksManager holds as inputLabel.
        books.passwordForm.codeField = books.inputLabel;
        Btn("UnlockButton", password.transform, books.UnblockBook);
        Btn("CloseCodeButton", password.transform, () => screens.OpenPanel(catalog));

        var loading = Panel("LoadingPanel", canvas);
        books.loadingAnimator = loading;
        // Each time the loading panel is shown, LoadCurrentBook is sent to the BooksManager
        // object.
        var loadEvent = loading.gameObject.AddComponent<AnimationEventOnShow>();
        loadEvent.target = manager; loadEvent.method = "LoadCurrentBook";

        var kids = Panel("KidsCheckPanel", canvas);
        books.kidsCheckAnimator = kids;
        books.checkObject = Obj("KidsCheck", kids.transform);
        // The year field's text child is stored as yearLabel through the out parameter.
        books.inputYearLabel = Field("YearField", books.checkObject.transform, out books.yearLabel);
        // Answering the age check goes on to BuyBook; the wrong-answer view starts hidden.
        Btn("AnswerButton", books.checkObject.transform, books.BuyBook);
        books.resultObject = Obj("WrongAnswer", kids.transform, false);
        Btn("BackToCatalogButton", kids.transform, () => screens.OpenPanel(catalog));

        var update = Add<ForceUpdate>("ForceUpdate", canvas);
        update.updateWindow = Obj("UpdateWindow", canvas, false);
        // The forced and light update views are siblings under the update window, and all three
        // start hidden.
        update.forceUpdate = Obj("ForceUpdateView", update.updateWindow.transform, false);
        update.lightUpdate = Obj("LightUpdateView", update.updateWindow.transform, false);
        Btn("UpdateButton", update.updateWindow.transform, update.UpdateApplication);
        // Later only appears inside the light update view.
        Btn("LaterButton", update.lightUpdate.transform, update.Later);
    }

    /// <summary>The free book's AR scene: one printed page with the panda on it, the scan line, help, photo and sharing.</summary>
    public static void BuildPandaBook()
    {
        var arCamera = Add<Camera>("ARCamera");
        // The MainCamera tag lets Camera.main find this camera, as Program's screen taps need.
        arCamera.tag = "MainCamera";
        arCamera.transform.position = new Vector3(0f, 1.2f, 0f);
        // Placed 1.2 units up and turned 90° about X, the camera looks straight down.
        arCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        var canvas = Add<Canvas>("Canvas").transform;

        Add<CustomPlayerSettings>("PlayerSettings");
        var getter = Add<ComponentGetter>("ComponentGetter");
        getter.ARCamera = arCamera.gameObject;
        // The main panel gets a RectTransform so the getter can hand it out as one.
        getter.panelMain = Obj("MainPanel", canvas).AddComponent<RectTransform>();
        getter.pandaVoice = Add<AudioSource>("PandaVoice");
        getter.bookMainThemeSource = Add<AudioSource>("MainTheme");
        getter.mainCanvas = canvas.GetComponent<Canvas>();

        var ar = Add<ARController>("ARController");
        ar.trackingActivator = ar.gameObject.AddComponent<TrackingActivator>();

        var sound = Obj("SoundController");
        sound.AddComponent<AudioSource>();
        var soundController = sound.AddComponent<SoundController>();
        // The speech button plays through the SoundController, which has its own AudioSource.
        soundController.speechButton = Btn("SpeechButton", canvas, soundController.PlaySpeech).gameObject;

        var help = Add<HelpController>("HelpController");
        help.helpObject = Obj("Help", canvas);
        help.firstStep = Obj("HelpPointAtPage", help.helpObject.transform);
        // Help opens on the first step; the second starts hidden.
        help.secondStep = Obj("HelpHoldPageStraight", help.helpObject.transform, false);

        // The scan line sweeps a full-screen panel and sprinkles pooled particles on the page outline.
        var scanArea = Obj("ScanArea", canvas).AddComponent<RectTransform>();
        // The scan area is sized to the whole screen, and the 8-pixel line spans its width.
        scanArea.sizeDelta = new Vector2(Screen.width, Screen.height);
        var scanLine = Obj("ScanLine", scanArea).AddComponent<RectTransform>();
        scanLine.sizeDelta = new Vector2(Screen.width, 8f);
        // The particle prefab is the object the pool hands out for scan particles.
        var particle = Engine.Prefab("ScanParticle");
        particle.AddComponent<SpriteRenderer>();
        particle.AddComponent<ParticleScript>();
        // The detector is built inactive, so its private fields are set before it starts; the scan
        // begins only after activation.
        var detectorObject = Obj("TargetDetector", null, false);
        var pool = detectorObject.AddComponent<ObjectPool>();
        pool.pooledObject = particle;
        var detector = detectorObject.AddComponent<TargetDetector>();
        SetSerialized(detector, "scanLine", scanLine.gameObject);
        SetSerialized(detector, "objectPool", pool);
        detectorObject.SetActive(true);
        detector.StartScan();

        // The capture camera draws the page region of the camera image into a flat texture.
        var background = Obj("BackgroundPlane");
        background.transform.localScale = new Vector3(1.6f, 1f, 0.9f);
        var backgroundCamera = Obj("BackgroundCamera", background.transform);
        backgroundCamera.AddComponent<Camera>().orthographic = true;
        var backgroundScript = backgroundCamera.AddComponent<BackgroundPlaneCameraScript>();
        // The capture camera stays inactive until CameraImageAccess has its background camera
        // script.
        var rtt = Obj("RTTCamera", null, false);
        rtt.AddComponent<Camera>();
        rtt.AddComponent<RTTSetUp>().material = new Material(Shader.Find("Custom/RTT"));
        var capture = rtt.AddComponent<CameraImageAccess>();
        SetSerialized(capture, "backgroundCameraScript", backgroundScript);
        rtt.SetActive(true);

        // Each printed page is a child of Pages, here only the panda page.
        var pages = Add<PageMarkersLostTimeHolder>("Pages");
        var marker = Obj("PandaPage", pages.transform);
        marker.AddComponent<ImageTargetBehaviour>();
        var target = marker.AddComponent<TargetBehaviour>();
        target.cameraImageAccess = capture;
        target.targetDetector = detector;
        getter.targetHome = target;
        // The cancel button starts hidden and calls the target's CancelPreview.
        getter.btnCancel = Btn("CancelButton", canvas, target.CancelPreview, false);

        var page = Obj("PageColouring", marker.transform);
        page.AddComponent<MeshRenderer>();
        page.AddComponent<DefaultTargetScene>();

        var pandaObject = Obj("Panda", marker.transform);
        pandaObject.AddComponent<MeshRenderer>();
        pandaObject.AddComponent<Animator>();
        pandaObject.AddComponent<AudioSource>();
        pandaObject.AddComponent<Salsa3D>();
        var events = pandaObject.AddComponent<AnimationEvents>();
        // Events fire at 1, 4 and 5 seconds of on-screen play.
        events.events = new[] { (1f, "PlayHi"), (4f, "MagicStickOn"), (5f, "PandaHandOn") };
        var panda = pandaObject.AddComponent<PandaController>();
        // These sound names are looked up by the panda; speech uses the "tell" clip.
        panda.hiSoundName = "hi"; panda.goodSoundName = "good"; panda.giveFiveSoundName = "giveFive";
        panda.bookSoundName = "book"; panda.tellSoundName = "tell"; panda.konturSoundName = "kontur";
        panda.helpSoundName = "help"; panda.dontworrySoundName = "dontworry"; panda.nextSoundName = "next";
        panda.speechClipName = "tell";
        panda.mgcStick = Obj("MagicStick", pandaObject.transform);
        panda.book = Obj("MagicBook", pandaObject.transform);
        panda.animBook = panda.book.AddComponent<Animator>();
        // There is one star, and it has a Rigidbody.
        panda.starObj = new[] { Obj("Star", pandaObject.transform) };
        panda.starObj[0].AddComponent<Rigidbody>();
        panda.sparklesSys = Obj("Sparkles", pandaObject.transform).AddComponent<ParticleSystem>();
        var overlay = Obj("PandaButtons", marker.transform).AddComponent<RectTransform>();
        // The panda's buttons sit on their own canvas under the page marker.
        overlay.gameObject.AddComponent<Canvas>();
        panda.UIObjectRect = overlay;
        // The high-five button starts hidden; the again button is shown.
        panda.btnFive = Btn("HighFiveButton", overlay, panda.GoFive, false).gameObject;
        Btn("AgainButton", overlay, panda.GoAgain);

        var photo = Add<PhotoController>("PhotoController");
        getter.btnPhoto = Btn("PhotoButton", canvas, photo.TakePhoto).gameObject;
        var share = Add<FBscript>("FBscript");
        share.freezePanel = Obj("FreezePanel", canvas, false);
        share.panelMessage = Obj("MessagePanel", canvas, false);
        Label("MessageText", share.panelMessage.transform, true);
        Btn("ShareButton", canvas, share.PostToFB);
        // Returns to the menu. The rebuilt menu makes a second DLC object, which removes itself.
        Btn("HomeButton", canvas, () => UnityEngine.SceneManagement.SceneManager.LoadScene("Menu"));
    }

    /// <summary>The animation events that a page's animator controller sends, at their times while it plays on screen.</summary>
    public class AnimationEvents : MonoBehaviour
    {
        /// <summary>
        /// Must be sorted by ascending time, because only the next unsent entry is checked.
        /// </summary>
        public (float time, string method)[] events = new (float, string)[0];
        /// <summary>
        /// Seconds of play counted only while the animator runs and the object is visible.
        /// </summary>
        float played;
        int next;
        void Update()
        {
            var animator = GetComponent<Animator>();
            var renderer = GetComponent<Renderer>();
            // Counting pauses while the animator is missing or disabled or the renderer is hidden,
            // and stops once every event is sent. An object with no renderer still counts.
            if (!animator || !animator.enabled || (renderer && !renderer.enabled) || next >= events.Length) return;
            // Every event whose time has passed fires in the same frame. For example, a 4.5-second
            // frame from zero sends PlayHi and MagicStickOn, and next becomes 2.
            played += Time.deltaTime;
            while (next < events.Length && played >= events[next].time) SendMessage(events[next++].method);
        }
    }
}

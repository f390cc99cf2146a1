/*
 * Drives the AR book scene and checks how its page handler, narration, help prompts, scan line,
 * camera capture, marker holder, photo sharing and house walk-through react as a printed page is
 * found and lost. Most tests start the free book the way a user would, through the menu's download
 * and start buttons. They then switch whether the page is seen and advance the engine clock,
 * asserting on visibility, audio and tracker state. The other tests build one page controller with
 * PageScene and call its tracking callbacks directly. SetSeen on a trackable does nothing while
 * the object tracker is stopped, and it notifies handlers only when the status really changes.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;
using Image = UnityEngine.UI.Image;
using Xunit;

/// <summary>J12 to J18 and J21: the AR scene's page handler, narration, help, scan line, capture, markers and photos.</summary>
public class ArTests : EngineTest
{
    /// <summary>As the user does it: download the free book in the menu and start it.</summary>
    void StartFreeBook()
    {
        // Both scene builders are registered before the menu loads, because the start button later
        // switches to the free book scene by its ID and the helper waits for that scene name.
        Engine.RegisterScene("Menu", Scenes.BuildMenu);
        Engine.RegisterScene(Scenes.FreeBookID, Scenes.BuildPandaBook);
        SceneManager.LoadScene("Menu");
        // The clicks wait until the DLC initialization singleton exists and holds its bundle
        // version controller, so the menu is set up before the download is asked for.
        RunUntil(() => DLCInitialization.Instance && DLCInitialization.Instance.bundlesVersionController != null);
        Click("FreeBook");
        Click("DownloadBundleButton");
        RunUntil(() => Shown("StartButton"));
        Click("StartButton");
        RunUntil(() => SceneManager.GetActiveScene().name == Scenes.FreeBookID);
        // Half a second of engine time lets the book scene finish starting before any test
        // inspects it.
        Engine.Run(0.5f);
    }

    /// <summary>
    /// Only the renderer's enabled flag is read, so an object that stays active but has its
    /// renderer switched off counts as not visible.
    /// </summary>
    static bool Visible(string name) { return Get<Renderer>(name).enabled; }

    [Fact]
    public void FoundPageShowsItsSceneWithTheColouringAndLostPageHidesIt()
    {
        StartFreeBook();
        var holder = Object.FindObjectOfType<PageMarkersLostTimeHolder>();
        // Before the page is seen, neither the panda nor its button canvas is shown.
        Assert.False(Visible("Panda") || Get<Canvas>("PandaButtons").enabled);
        See(true);
        // Finding the page records it in the holder as the found marker, named after the page
        // object.
        Assert.True(holder.isPageNowFound && holder.foundedMarker.name == "PandaPage");
        // The content waits for the scan line to finish its sweep.
        Assert.False(Visible("Panda"));
        // The panda appears only once the scan line has finished, so the wait is bounded at 2
        // seconds of engine time.
        RunUntil(() => Visible("Panda"), 2f);
        Assert.True(Visible("PageColouring") && Shown("AgainButton"));
        // When found, the page's button overlay is moved under the shared MainPanel; the end of
        // the test checks it goes away with its target.
        Assert.Equal("MainPanel", GameObject.Find("PandaButtons").transform.parent.name);
        Assert.True(Get<ParticleSystem>("Sparkles").isPlaying);
        var colouring = Get<Renderer>("PageColouring").material.mainTexture;
        // 1524 is the same width that the capture test gets from GetTargetTexture, so the
        // colouring shows the captured page texture.
        Assert.Equal(1524, colouring.width);

        Engine.Run(1.5f);
        // After another 1.5 s, the panda's voice holds its English greeting clip.
        Assert.Equal("hi_en", ComponentGetter.Instance.pandaVoice.clip.name);
        // The time is read with no step before the loss, so it must equal the lost time that the
        // target stores.
        float lostAt = Time.time;
        See(false);
        Assert.False(Visible("Panda") || Shown("AgainButton"));
        Assert.False(Get<Animator>("Panda").enabled);
        Assert.False(ComponentGetter.Instance.pandaVoice.isPlaying);
        // Losing the page stamps its lost time, brings back the point-at-page help and restarts
        // the scan, so the scan is no longer ended.
        Assert.Equal(lostAt, Object.FindObjectOfType<TargetBehaviour>().prevLostTime);
        Assert.True(Shown("HelpPointAtPage"));
        Assert.False(Object.FindObjectOfType<TargetDetector>().IsScanEnded());

        // Preview mode keeps the page shown after it is lost, until the cancel button.
        var target = Object.FindObjectOfType<TargetBehaviour>();
        // In preview mode, losing the page leaves its content up and shows a cancel button
        // instead.
        target.isPreviewMode = true;
        See(true);
        RunUntil(() => Visible("Panda"), 3f);
        See(false);
        Assert.True(Visible("Panda") && Shown("CancelButton"));
        Click("CancelButton");
        Assert.False(Visible("Panda") || Shown("CancelButton"));

        var overlay = GameObject.Find("MainPanel").transform.Find("PandaButtons");
        // The overlay under MainPanel belongs to the target; one step after the target is
        // destroyed, Unity's overloaded null check reports the overlay destroyed too.
        Object.DestroyImmediate(target.gameObject);
        Engine.Step();
        Assert.True(overlay == null);
    }

    [Fact]
    public void NarrationPlaysFromTheSpeechBundleAndTogglesWithItsButton()
    {
        StartFreeBook();
        // The speech button is hidden until a page is found.
        Assert.False(Shown("SpeechButton"));
        See(true);
        Assert.True(Shown("SpeechButton"));
        // The English narration for this page comes from the speech bundle, as the clip tell_en.
        Assert.Equal("tell_en", SoundController.Instance.speechSound.name);
        Click("SpeechButton");
        var voice = SoundController.Instance.GetComponent<AudioSource>();
        Assert.True(voice.isPlaying && voice.clip.name == "tell_en");
        // Playing narration lowers the listener volume to 0.1, and pausing or ending restores it
        // to 1.
        Assert.Equal(0.1f, AudioListener.volume);
        Engine.Run(1f);
        Click("SpeechButton");
        Assert.False(voice.isPlaying);
        Assert.Equal(1f, AudioListener.volume);
        Click("SpeechButton");
        // The third tap resumes rather than restarts: after 1 s of playback, the playhead is at 1
        // s or later.
        Assert.True(voice.isPlaying && voice.time >= 1f);
        Engine.Run(3f);
        // Three more seconds let the clip end by itself, and the volume is back to 1 without a
        // tap.
        Assert.False(voice.isPlaying);
        Assert.Equal(1f, AudioListener.volume);
        // Ended by itself: one tap plays it again.
        Click("SpeechButton");
        Assert.True(voice.isPlaying);
        See(true);
        RunUntil(() => Visible("Panda"), 2f);
        See(false);
        // Losing the page hides the speech button again.
        Assert.False(Shown("SpeechButton"));
    }

    [Fact]
    public void NarrationClipFollowsTheLanguage()
    {
        // The Czech, Turkish, Armenian and Kazakh clips are cleared, so those languages must fall
        // back to another clip.
        var page = PageScene.Build<BaseSceneController>(p =>
        {
            p.speechClip = Clip("ru"); p.speechClipEn = Clip("en"); p.speechClipHe = Clip("he");
            p.speechClipCZ = null; p.speechClipTR = null; p.speechClipARM = null; p.speechClipKK = null;
        });
        // Each pair is a language and the clip it should pick: ru and he have their own clips,
        // while cs and tr have none and get the English one.
        foreach (var (language, clip) in new[] { ("ru", "ru"), ("he", "he"), ("cs", "en"), ("tr", "en") })
        {
            I2.Loc.LocalizationManager.CurrentLanguageCode = language;
            page.OnTrackingFoundAction();
            Assert.Equal(clip, SoundController.Instance.speechSound.name);
        }
        // The language is still tr from the last pass; with the English clip also gone, the
        // fallback goes on to the Russian clip.
        page.speechClipEn = null;
        page.OnTrackingFoundAction();
        Assert.Equal("ru", SoundController.Instance.speechSound.name);

        // Without a clip of its own, the page loads its narration from the speech bundle by name.
        SpeechBundle("story");
        var fromBundle = PageScene.Build<BaseSceneController>(p => { p.speechClip = null; p.speechClipName = "story"; });
        I2.Loc.LocalizationManager.CurrentLanguageCode = "ru";
        // No engine step follows StartCoroutine, so the clip has to be assigned during the
        // coroutine's first run.
        fromBundle.StartCoroutine(fromBundle.LoadContentFromBundle());
        Assert.Equal("story", fromBundle.speechClip.name);
    }

    [Fact]
    public void HelpFollowsThePagePlacement()
    {
        StartFreeBook();
        var help = HelpController.Instance;
        Assert.True(Shown("HelpPointAtPage") && !Shown("HelpHoldPageStraight"));
        // Tilting the page 70 degrees about x makes seeing it show the hold-straight prompt in
        // place of point-at-page.
        GameObject.Find("PandaPage").transform.rotation = Quaternion.Euler(70f, 0f, 0f);
        See(true);
        Assert.True(Shown("HelpHoldPageStraight") && !Shown("HelpPointAtPage"));
        GameObject.Find("PandaPage").transform.rotation = Quaternion.identity;
        // One step after the page is straightened, both prompts are gone because it is found and
        // flat.
        Engine.Step();
        Assert.False(Shown("HelpHoldPageStraight") || Shown("HelpPointAtPage"));
        // Turning help off hides the whole Help object, not just the current prompt.
        help.SetHelpState(false);
        Assert.False(Shown("Help"));
        help.SetHelpState(true);
        help.ShowSecondStep();
        // ActivateCurrentHelp shows the current step's object again even after it was switched off
        // from outside; here that is the second step.
        GameObject.Find("HelpHoldPageStraight").SetActive(false);
        help.ActivateCurrentHelp();
        Assert.True(Shown("HelpHoldPageStraight"));
    }

    [Fact]
    public void ScanLineSweepsAndSprinklesParticlesOnThePage()
    {
        StartFreeBook();
        var detector = Object.FindObjectOfType<TargetDetector>();
        var line = GameObject.Find("ScanLine").transform;
        float y = line.localPosition.y;
        // The scan line has moved after the first step, so the scan sweeps from the start of the
        // book.
        Engine.Step();
        Assert.NotEqual(y, line.localPosition.y);

        // Stopped early in a sweep it ends with that sweep; stopped later it makes one more.
        detector.StopScanOnEnd();
        Engine.Run(2.1f);
        Assert.True(detector.IsScanEnded());
        detector.StartScan();
        Engine.Run(0.2f);
        detector.StopScanOnEnd();
        Engine.Run(0.85f);
        Assert.True(detector.IsScanEnded());
        detector.StartScan();
        Engine.Run(0.5f);
        detector.StopScanOnEnd();
        Engine.Run(1f);
        Assert.False(detector.IsScanEnded());
        Engine.Run(0.6f);
        Assert.True(detector.IsScanEnded());

        // The corners form a unit square around the origin, and a diffAngle of 95 degrees with the
        // flag false gives no particles within a second.
        var info = new TargetBehaviour.TargetPosInfo { screenSpaceCorners = new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }, diffAngle = 95f };
        detector.StartScan();
        detector.SetTargetBounds(info, false);
        Engine.Run(1f);
        Assert.False(Shown("ScanParticle(Clone)"));
        // At 30 degrees with the flag true, particles appear, tinted green and centred at y 0, and
        // the point-at-page help is hidden.
        info.diffAngle = 30f;
        detector.SetTargetBounds(info, true);
        Engine.Run(0.5f);
        var particle = GameObject.Find("ScanParticle(Clone)");
        Assert.Equal(Color.green.g, particle.GetComponent<SpriteRenderer>().material.color.g);
        Assert.Equal(0f, particle.transform.position.y, 3);
        Assert.False(Shown("HelpPointAtPage"));

        // A lost page's outline gets no more particles.
        See(true);
        RunUntil(() => detector.IsScanEnded());
        See(false);
        Engine.Run(1.1f);
        Assert.False(detector.IsScanEnded() || Shown("ScanParticle(Clone)"));
    }

    [Fact]
    public void CaptureMapsThePageToTheTextureAndStretchesContrast()
    {
        StartFreeBook();
        var capture = Object.FindObjectOfType<CameraImageAccess>(true);
        var page = GameObject.Find("PandaPage").transform;
        // The size passed matches the default printed page size of ImageTargetBehaviour.
        var texture = capture.GetTargetTexture(page, new Vector2(0.21f, 0.297f));
        Assert.Equal(1524, texture.width);
        var rtt = capture.GetComponent<RTTSetUp>().material;
        var matrix = rtt.GetMatrix("_Matrix");
        // The matrix maps the texture centre to the centre and maps opposite corners
        // symmetrically, so their x values sum to 1.
        var centre = matrix.MultiplyPoint(new Vector3(0.5f, 0.5f, 0f));
        Assert.Equal(0.5f, centre.x, 3);
        Assert.Equal(0.5f, centre.y, 3);
        var corner = matrix.MultiplyPoint(new Vector3(0f, 0f, 0f));
        var opposite = matrix.MultiplyPoint(new Vector3(1f, 1f, 0f));
        Assert.Equal(1f, corner.x + opposite.x, 3);
        // Without white balance, the colour boost is 1.5 on red, green and blue, and alpha stays
        // 1.
        Assert.Equal(new Vector4(1.5f, 1.5f, 1.5f, 1f), rtt.GetVector("_ColorsMod"));
        // The capture object is inactive again once the texture is made.
        Assert.False(capture.gameObject.activeSelf);

        // White balance scales the brightest sample of the boosted capture to white, on top of the boost.
        capture.enableWhiteBalance = true;
        capture.GetTargetTexture(page, new Vector2(0.21f, 0.297f));
        Color32 seen = capture.GetComponent<Camera>().backgroundColor;
        // Worked example: if the camera background's blue is 204, the blue boost becomes 1.5 × 255
        // / 204 = 1.875.
        Assert.Equal(1.5f * 255f / seen.b, rtt.GetVector("_ColorsMod").z, 3);

        // The factor changes the output size: 1.6 gives a height of 400 and 0.5 gives 905.
        Assert.Equal(400, capture.GetTargetTextureSecondSolution(page, new Vector2(0.21f, 0.297f), 1.6f).height);
        var cameraImage = capture.outputTexture;
        Assert.Equal(905, capture.GetTargetTextureSecondSolution(page, new Vector2(0.21f, 0.297f), 0.5f).height);
        Engine.Step();
        // One step after a second capture, the earlier output texture has been destroyed and a new
        // one exists.
        Assert.True(!cameraImage && capture.outputTexture);

        var pixels = new[] { new Color32(120, 100, 80, 255), new Color32(80, 100, 120, 255) };
        // With width 2, height 1 and amount 50, the reds 120 and 80 move 10 further from 100, to
        // 130 and 70, while the green of 100 stays 100.
        capture.contrastFilter(pixels, 2, 1, 50);
        Assert.Equal(130, pixels[0].r);
        Assert.Equal(70, pixels[1].r);
        Assert.Equal(100, pixels[0].g);
    }

    [Fact]
    public void MarkersAndTrackingSwitches()
    {
        PageScene.Shared();
        // The holder gets two marker children, and only the first also carries an
        // ImageTargetBehaviour that can be seen.
        var holder = Scenes.Add<PageMarkersLostTimeHolder>("Pages");
        var first = Scenes.Add<TargetBehaviour>("FirstMarker", holder.transform);
        var page = first.gameObject.AddComponent<ImageTargetBehaviour>();
        var second = Scenes.Add<TargetBehaviour>("SecondMarker", holder.transform);
        Engine.Step();
        holder.foundedMarker = first;
        // Finding a page leaves only the found marker active.
        holder.PageWasFound();
        Assert.True(first.gameObject.activeSelf && !second.gameObject.activeSelf);
        // SetLostTime reactivates every marker and stamps the same lost time on each one.
        holder.SetLostTime(4f);
        Assert.True(second.gameObject.activeSelf && first.prevLostTime == 4f && second.prevLostTime == 4f);

        var tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        // While tracking is off, SetSeen returns before changing status, so the holder never hears
        // of the page.
        ARController.Instance.EnableTracking(false);
        Assert.False(tracker.IsActive);
        holder.foundedMarker = null;
        page.SetSeen(true);
        Assert.False(holder.isPageNowFound);
        ARController.Instance.EnableTracking(true);
        Assert.True(tracker.IsActive);
        // With tracking on again, the same call reaches the holder and names the first marker as
        // found.
        page.SetSeen(true);
        Assert.True(holder.isPageNowFound && holder.foundedMarker == first);
        // VR mode stops the tracker and disables the AR camera, and leaving VR mode restores both.
        ARController.Instance.EnableVRMode(true);
        Assert.False(tracker.IsActive || ComponentGetter.Instance.ARCamera.GetComponent<Camera>().enabled);
        ARController.Instance.EnableVRMode(false);
        Assert.True(tracker.IsActive && ComponentGetter.Instance.ARCamera.GetComponent<Camera>().enabled);
    }

    [Fact]
    public void PhotoIsSharedOnceConnectedAndLoggedIn()
    {
        StartFreeBook();
        Click("PhotoButton");
        Engine.Step();
        // The screenshot is taken at the full screen width.
        Assert.Equal(Screen.width, PhotoController.textureScreenShot.width);
        var posts = Path.Combine(dataPath, "FacebookPosts");

        // When offline, sharing shows the freeze panel with a message, clears both panels after
        // 2.1 s and writes no post.
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.Offline;
        Click("ShareButton");
        Assert.True(Shown("FreezePanel"));
        Assert.Equal("No internet connection", Get<Text>("MessageText").text);
        Engine.Run(2.1f);
        Assert.False(Shown("FreezePanel") || Shown("MessagePanel"));
        Assert.False(Directory.Exists(posts));

        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
        Click("ShareButton");
        // Sharing while online logs in first, then writes exactly one post.
        Assert.True(SA_Singleton<SPFacebook>.Instance.IsLoggedIn);
        Assert.Equal("Your photo is posted", Get<Text>("MessageText").text);
        var png = File.ReadAllBytes(Directory.GetFiles(posts).Single());
        // These four bytes are the standard PNG file signature.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4).ToArray());
        Engine.Run(2.1f);
        Assert.False(Shown("FreezePanel"));

        // Back in the book after the menu, one share is still one post.
        Click("HomeButton");
        RunUntil(() => Shown("FreeBook"));
        Click("FreeBook");
        Click("StartButton");
        RunUntil(() => Shown("ShareButton"));
        FB.Logout();
        Click("ShareButton");
        Assert.Equal(2, Directory.GetFiles(posts).Length);
    }

    [Fact]
    public void HouseWalkThroughSwitchesToVRModeAndBack()
    {
        var getter = PageScene.Shared();
        // The joystick images start disabled, the home marker starts in preview mode, and the
        // shared cancel button starts hidden, so each change below comes from the walk-through.
        getter.joystik.AddComponent<Image>().enabled = false;
        getter.joystikLook.AddComponent<Image>().enabled = false;
        getter.targetHome = Scenes.Add<TargetBehaviour>("HomeMarker");
        getter.targetHome.isPreviewMode = true;
        getter.btnCancel.gameObject.SetActive(false);
        var home = PageScene.Build<ControllerHome>(h => { h.btnCancel.SetActive(false); h.fpsMode.SetActive(false); });
        Engine.Step();
        home.OnTrackingFoundAction();
        Assert.True(home.panelHome.activeSelf);
        // Walking in ends preview mode, shows the joystick, FPS objects and cancel button, and
        // moves the home under parentHome. It also stops the tracker and hides the photo button.
        home.GoToFPS();
        Assert.False(getter.targetHome.isPreviewMode);
        Assert.True(getter.joystik.GetComponent<Image>().enabled && home.fpsMode.activeSelf && home.btnCancel.activeSelf && !home.btnWalk.activeSelf);
        Assert.Equal(getter.parentHome, home.transform.parent);
        Assert.False(TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive || getter.btnPhoto.activeSelf);
        // Losing tracking during the walk-through leaves the home panel up.
        home.OnTrackingLostAction();
        Assert.True(home.panelHome.activeSelf);

        // Cancelling reverses every change: tracking, the AR camera, the photo and walk buttons,
        // and help back at its first step.
        home.CancelToFPS();
        Assert.False(getter.joystik.GetComponent<Image>().enabled || home.fpsMode.activeSelf || home.gameObject.activeSelf);
        Assert.True(TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive && getter.btnPhoto.activeSelf && home.btnWalk.activeSelf);
        Assert.True(getter.ARCamera.GetComponent<Camera>().enabled);
        Assert.True(HelpController.Instance.firstStep.activeSelf);
        // Walking in again reactivates the page and its home object.
        home.GoToFPS();
        Assert.True(home.gameObject.activeSelf && home.home.activeSelf);
    }
}

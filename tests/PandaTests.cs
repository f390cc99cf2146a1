/*
 * Six facts build panda page controllers through Panda, and most share the TalksAndHighFives and
 * AboutWaitsForThePage checks. Panda fills the controller's clip-name string fields from their own
 * field names and clears AudioClip fields named after the lines. It gives any starObj entries a
 * Rigidbody, runs the caller's setup, then steps once and shows the page. voice is the shared
 * pandaVoice source that the checks listen to.
 */
using System;
using System.Linq;
using System.Reflection;
using CrazyMinnow.SALSA;
using UnityEngine;
using Xunit;

/// <summary>J22 to J27: the panda pages, with their voice lines from the speech bundle.</summary>
public class PandaTests : EngineTest
{
    /// <summary>
    /// Ten line names; Panda derives field values from them, and the expected clip names such as
    /// hi_en follow them.
    /// </summary>
    static readonly string[] Lines = { "hi", "good", "giveFive", "book", "tell", "kontur", "help", "dontworry", "next", "about" };
    /// <summary>
    /// Set by each Panda call and read by the shared checks afterwards.
    /// </summary>
    AudioSource voice;

    T Panda<T>(Action<T> configure = null) where T : BaseSceneController
    {
        SpeechBundle(Lines);
        var page = PageScene.Build<T>(p =>
        {
            // Example: a field hiSoundName gets "hi", and aboutName becomes "aboutName" after the
            // first Replace and "about" after the second.
            foreach (var f in typeof(T).GetFields().Where(f => f.FieldType == typeof(string) && (f.Name.EndsWith("SoundName") || f.Name == "aboutName")))
                f.SetValue(p, f.Name.Replace("SoundName", "").Replace("Name", ""));
            // AudioClip fields named after a line plus "Sound", such as hiSound, are set to null.
            foreach (var f in typeof(T).GetFields().Where(f => f.FieldType == typeof(AudioClip) && Lines.Any(l => f.Name == l + "Sound")))
                f.SetValue(p, null);
            // starObj is read by reflection because not every controller has it; a missing field
            // or a non-array value falls back to an empty array.
            foreach (var star in typeof(T).GetField("starObj")?.GetValue(p) as GameObject[] ?? new GameObject[0]) star.AddComponent<Rigidbody>();
            configure?.Invoke(p);
        }, typeof(Animator), typeof(AudioSource), typeof(Salsa3D));
        voice = ComponentGetter.Instance.pandaVoice;
        Engine.Step();
        See(true);
        return page;
    }

    /// <summary>What every panda does: talks through the shared voice, pauses it while the page is away, offers the high five.</summary>
    void TalksAndHighFives(BaseSceneController page, GameObject btnFive, Animator hero, Animator five = null)
    {
        // PlayHi plays hi_en on the shared voice, which must also be the Salsa3D source; losing
        // the page pauses the voice and disables the hero animator, and the return resumes the
        // same clip.
        CallEvent(page, "PlayHi");
        Assert.True(voice.isPlaying && voice.clip.name == "hi_en");
        Assert.Same(voice, page.GetComponent<Salsa3D>().audioSrc);
        See(false);
        Assert.False(voice.isPlaying || hero.enabled);
        See(true);
        Assert.True(hero.enabled && voice.isPlaying && voice.clip.name == "hi_en");
        CallEvent(page, "PandaHandOn");
        Assert.True(btnFive.activeSelf);
        // The prompt waits while the page is away, then comes every 8 s from its return.
        Engine.Run(4f);
        See(false);
        // 300 single Steps with the page away must never find the voice playing.
        for (int i = 0; i < 300; i++) { Engine.Step(); Assert.False(voice.isPlaying); }
        See(true);
        // Back for 7.8 s nothing plays, and 0.4 s more, past 8 s, giveFive_en plays; the 4 s that
        // ran before the loss do not shorten this wait.
        Engine.Run(7.8f);
        Assert.False(voice.isPlaying);
        Engine.Run(0.4f);
        Assert.Equal("giveFive_en", voice.clip.name);
        // GoFive hides the button, stops the voice and fires five on the separate animator when
        // one is given, otherwise on the hero.
        CallEvent(page, "GoFive");
        Assert.False(btnFive.activeSelf || voice.isPlaying);
        Assert.Contains("five", (five ?? hero).triggers);
        // Nine seconds later the voice holds no clip.
        Engine.Run(9f);
        Assert.Null(voice.clip);
    }

    [Fact]
    public void PandaTalksOpensItsBookAndStartsAgain()
    {
        var page = Panda<PandaController>();
        Assert.True(page.sparklesSys.isPlaying);
        TalksAndHighFives(page, page.btnFive, page.GetComponent<Animator>());
        CallEvent(page, "MagicStickOn");
        CallEvent(page, "BookOn");
        CallEvent(page, "OpenFirst");
        Engine.Step();
        Assert.True(page.mgcStick.activeSelf && page.book.activeSelf && page.animBook.GetBool("openBook1"));
        CallEvent(page, "OpenNext");
        Engine.Step();
        Assert.True(page.animBook.GetBool("openBook2") && !page.animBook.GetBool("openBook1"));
        // Star 0 is placed at local x 5 so that GoRight can be seen giving it a positive x
        // velocity.
        page.starObj[0].transform.localPosition = new Vector3(5, 0, 0);
        CallEvent(page, "GoRight");
        Engine.Step();
        Assert.True(page.starObj[0].GetComponent<Rigidbody>().velocity.x > 0);
        // GoAgain hides the stick, book and five button, puts star 0 back at zero and fires start.
        page.GoAgain();
        Assert.False(page.mgcStick.activeSelf || page.book.activeSelf || page.btnFive.activeSelf);
        Assert.Equal(Vector3.zero, page.starObj[0].transform.localPosition);
        Assert.Contains("start", page.GetComponent<Animator>().triggers);
    }

    /// <summary>The about talk, lost halfway, goes on when the page returns; the reset comes when it ends.</summary>
    void AboutWaitsForThePage(Animator anim)
    {
        // The talk runs 1 s, the page is away for 3 s, and on return the voice still plays with no
        // start yet; 1.2 s more lets it end, after which the callers expect start.
        Engine.Run(1f);
        See(false);
        Engine.Run(3f);
        See(true);
        Assert.True(voice.isPlaying && !anim.triggers.Contains("start"));
        Engine.Run(1.2f);
    }

    [Fact]
    public void SantaPandaStartsAgainWhenAboutEnds()
    {
        var page = Panda<SantaPandaController>();
        TalksAndHighFives(page, page.btnFive, page.GetComponent<Animator>());
        // Triggers are cleared so that talk and the later start are seen fresh.
        page.GetComponent<Animator>().triggers.Clear();
        page.GoTalk();
        Assert.True(voice.isPlaying && voice.clip == page.audioAbout);
        Assert.Contains("talk", page.GetComponent<Animator>().triggers);
        AboutWaitsForThePage(page.GetComponent<Animator>());
        Assert.Contains("start", page.GetComponent<Animator>().triggers);
        Assert.True(page.sparklesSys.isPlaying);
    }

    [Fact]
    public void RussiaPandaStartsAgainWhenAboutEnds()
    {
        var page = Panda<PandaRussiaController>();
        TalksAndHighFives(page, page.btnFive, page.GetComponent<Animator>());
        page.GetComponent<Animator>().triggers.Clear();
        // GoRight runs first so that the reset after the about talk can be seen hiding the book
        // and zeroing every star's velocity.
        CallEvent(page, "GoRight");
        Engine.Step();
        page.GoTalk();
        Assert.Equal("about_en", voice.clip.name);
        AboutWaitsForThePage(page.GetComponent<Animator>());
        Assert.Contains("start", page.GetComponent<Animator>().triggers);
        Assert.False(page.book.activeSelf);
        Assert.All(page.starObj, s => Assert.Equal(Vector3.zero, s.GetComponent<Rigidbody>().velocity));
    }

    [Fact]
    public void CircusPandaBuildsItsArenaAndPlaysTheTheme()
    {
        // A Tent child is put under the shared arenaAnimator; with animatorArena and arenaObjects
        // cleared, the asserts expect the controller to take both from the shared getter and
        // parent the animator to itself.
        new GameObject("Tent").transform.SetParent(PageScene.Shared().arenaAnimator.transform);
        var page = Panda<CircusPandaController>(p => { p.animatorArena = null; p.arenaObjects = null; });
        Assert.Equal(page.transform, page.animatorArena.transform.parent);
        Assert.Equal("Tent", page.arenaObjects.name);
        // The theme check also passes when the shared theme source has no clip.
        Assert.True(ComponentGetter.Instance.bookMainThemeSource.isPlaying || ComponentGetter.Instance.bookMainThemeSource.clip == null);
        TalksAndHighFives(page, page.btnFive, page.animatorHero);
        See(false);
        Assert.False(page.arenaObjects.activeSelf || page.animatorArena.enabled);
        See(true);
        page.CloseShater();
        Assert.Contains("Close", page.animatorArena.triggers);
    }

    [Fact]
    public void ZooPandaTakesTheArenaAlongAndHidesTheFence()
    {
        var getter = PageScene.Shared();
        var page = Panda<ZooPandaController>(p => p.zaborPart = null);
        // The shared arena objects are parented to the page and zooPartOff is hidden while it
        // shows; after See(false) both are undone and the arena has no parent.
        Assert.Equal(page.transform, getter.arenaObjectsToOff.transform.parent);
        Assert.False(getter.zooPartOff.activeSelf);
        TalksAndHighFives(page, page.btnFive, page.animatorHero, page.GetComponent<Animator>());
        See(false);
        Assert.True(getter.zooPartOff.activeSelf && !getter.arenaObjectsToOff.activeSelf);
        Assert.Null(getter.arenaObjectsToOff.transform.parent);
        page.OnCarEnterComplete();
        Assert.Contains("CarEnterComplete", page.animatorHero.triggers);
        // AnimatorControllerTest must forward OnCarEnterComplete to its animatorToControl.
        var relay = Scenes.Add<AnimatorControllerTest>("CarRelay");
        relay.animatorToControl = page.animatorHero;
        relay.animatorToControl.triggers.Clear();
        CallEvent(relay, "OnCarEnterComplete");
        Assert.Contains("CarEnterComplete", page.animatorHero.triggers);
    }

    [Fact]
    public void SecondPandaWavesAndColoursItsCubes()
    {
        // The language code picks the cube set and texture: with "he" the Hebrew cubes and
        // texWhite_He show, and after switching to "cs" and showing the page again, texWhite_CZ is
        // used.
        I2.Loc.LocalizationManager.CurrentLanguageCode = "he";
        var page = Panda<PandaControllerSecond>(p => p.gameObject.AddComponent<RalsaroTargetScene>().colBockMaterials = new[] { new Material(Shader.Find("Cube")) });
        Assert.True(page.cubes_Hebrew.activeSelf && !page.cubes.activeSelf);
        Assert.Same(page.texWhite_He, page.cubeMat.GetTexture("_MainTex"));
        I2.Loc.LocalizationManager.CurrentLanguageCode = "cs";
        See(false);
        See(true);
        Assert.Same(page.texWhite_CZ, page.cubeMat.GetTexture("_MainTex"));
        var anim = page.GetComponent<Animator>();
        // Two Vzmah calls add a single trigger; a new vzmah fires only after the animator has
        // played Vzmah for 1 s.
        page.Vzmah();
        page.Vzmah();
        Assert.Single(anim.triggers);
        anim.Play("Vzmah");
        Engine.Run(1f);
        anim.triggers.Clear();
        page.Vzmah();
        Assert.Contains("vzmah", anim.triggers);
        var colouring = new Texture2D(2, 2);
        // Magic copies the texture given to RalsaroTargetScene onto cubeMat.
        page.GetComponent<RalsaroTargetScene>().SetMainTexture(colouring);
        page.Magic();
        Assert.Same(colouring, page.cubeMat.GetTexture("_MainTex"));
        CallEvent(page, "SoundHi");
        Assert.Equal("hi_en", page.GetComponent<AudioSource>().OneShots.Last().name);
        // Leaving the page clears the colouring that it holds.
        var cubes = page.GetComponent<RalsaroTargetScene>().colBockMaterials[0];
        UnityEngine.Object.DestroyImmediate(page.transform.parent.gameObject);
        Assert.Null(cubes.mainTexture);
    }
}

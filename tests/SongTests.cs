/*
 * Tests the page controllers from J58 to J72: each test builds one controller with
 * PageScene.Build, whose callback fills in the fields the controller needs. It then steps the
 * engine, shows the page with See(true), and drives the controller through its public methods and
 * its named animation events. The assertions check audio, animator triggers, particle systems and
 * which objects are active, both while the page is shown and after See(false) and See(true) hide
 * and return it. The karaoke pages share the Song setup and the SingsWithThePage check, and each
 * then tests its own events.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J58 to J72: balloon, giraffe, matryoshka, knight, girl, diplodocus, the karaoke song pages, ballerina, horse scene and raccoon.</summary>
public class SongTests : EngineTest
{
    /// <summary>The song that the page's karaoke plays, its lines starting after a second.</summary>
    static void Song(KaraokeController k)
    {
        // Two lines, "la" at one second and "li" at two, each followed by a one-second pause.
        k.strParametres = new[] { new StringParametres { stringText = "la", stringStartTime = 1, pauseAfterString = 1 }, new StringParametres { stringText = "li", stringStartTime = 2, pauseAfterString = 1 } };
        // The 30-second clip is longer than any test runs, so the song is still playing when a
        // check expects it.
        k.audioclip.clip = Clip("song", 30);
    }

    /// <summary>A karaoke page pauses its song while the page is away and resumes it when it is back.</summary>
    static void SingsWithThePage(KaraokeController karaoke, Animator anim)
    {
        Engine.Step();
        See(true);
        // Right after PlaySound the first line's text is already on screen and the clip is
        // playing.
        karaoke.PlaySound();
        Assert.True(karaoke.audioclip.isPlaying && ComponentGetter.Instance.text1.text == "la");
        See(false);
        // Hiding the page must stop the audio, disable the animator and hide the text, all three.
        Assert.False(karaoke.audioclip.isPlaying || anim.enabled || ComponentGetter.Instance.text1.gameObject.activeSelf);
        See(true);
        // Showing the page again must restore all three, so the song resumes rather than staying
        // stopped.
        Assert.True(karaoke.audioclip.isPlaying && anim.enabled && ComponentGetter.Instance.text1.gameObject.activeSelf);
    }

    [Fact]
    public void BalloonRisesWhileHeldAndTheEarthChanges()
    {
        // The Rigidbody is what Up pushes, and the three textures let ChangeTex3 pick index 2; the
        // burner sound plays through the AudioSource added to the balloon itself.
        var balloon = PageScene.Build<ControlBaloon>(b => { b.baloon.AddComponent<Rigidbody>(); b.planeEarth.AddComponent<MeshRenderer>(); b.textureArr = new[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) }; b.audioSource = new[] { Clip("burner") }; }, typeof(AudioSource));
        var body = balloon.baloon.GetComponent<Rigidbody>();
        Engine.Step();
        See(true);
        balloon.Up();
        Assert.True(balloon.GetComponent<AudioSource>().isPlaying && balloon.GetComponent<AudioSource>().loop);
        // A tenth of a second of simulation lets the held burner change the body's velocity.
        Engine.Run(0.1f);
        Assert.True(body.velocity.y > 0);
        balloon.Down();
        var speed = body.velocity.y;
        Engine.Run(0.1f);
        // The vertical speed recorded on release must be unchanged 0.1 s later, so after Down
        // nothing keeps changing it.
        Assert.Equal(speed, body.velocity.y);
        Assert.False(balloon.GetComponent<AudioSource>().isPlaying);
        balloon.ChangeTex3();
        // ChangeTex3 puts textureArr[2], the third texture, on the earth plane's main texture.
        Assert.Same(balloon.textureArr[2], balloon.planeEarth.GetComponent<Renderer>().material.GetTexture("_MainTex"));
    }

    [Fact]
    public void GiraffeDancesOrEatsOneAtATime()
    {
        var giraffe = PageScene.Build<GirafController>(g => g.audioSource.clip = Clip("music", 10), typeof(Animator));
        var anim = giraffe.GetComponent<Animator>();
        Engine.Step();
        See(true);
        giraffe.Dance();
        // Eat right after Dance adds no trigger, so only one action runs at a time.
        giraffe.Eat();
        Assert.Equal(new[] { "dance" }, anim.triggers);
        Assert.True(giraffe.audioSource.isPlaying);
        anim.Play("Dance");
        Engine.Run(1f);
        // The music clip is 10 seconds long, yet after one second in the Dance state it has
        // stopped.
        Assert.False(giraffe.audioSource.isPlaying);
        giraffe.Eat();
        Assert.Contains("takeWood", anim.triggers);
        See(false);
        // Hiding and showing the page, then returning the animator to Idle, lets Dance start the
        // music again.
        See(true);
        anim.Play("Idle");
        giraffe.Dance();
        Assert.True(giraffe.audioSource.isPlaying);
    }

    [Fact]
    public void MatryoshkaOpensAndCloses()
    {
        var doll = PageScene.Build<MatreshkaController>(m => m.audioSource.clip = Clip("tune", 30));
        Engine.Step();
        See(true);
        Assert.True(doll.audioSource.isPlaying);
        doll.Open();
        doll.anim.Play("open");
        Engine.Step();
        // One step in the "open" state swaps the buttons and leaves no "open" trigger pending.
        Assert.True(doll.btnClose.activeSelf && !doll.btnOpen.activeSelf && !doll.anim.triggers.Contains("open"));
        doll.Close();
        doll.anim.Play("close");
        Engine.Step();
        Assert.True(doll.btnOpen.activeSelf && !doll.btnClose.activeSelf);
        See(false);
        Assert.False(doll.audioSource.isPlaying || doll.anim.enabled);
    }

    [Fact]
    public void KnightDefendsAndShootsHisArrow()
    {
        var knight = PageScene.Build<KnightController>(k => { k.audioSource.clip = Clip("march", 30); k.arrowSource.clip = Clip("whoosh"); });
        Engine.Step();
        See(true);
        knight.Def();
        knight.Max();
        // Of Def followed by Max, only Max leaves a trigger.
        Assert.Equal(new[] { "max" }, knight.anim.triggers);
        CallEvent(knight, "OnArrow");
        CallEvent(knight, "ArrowSoundOn");
        // The arrow appears and its sound plays only through these animation events.
        Assert.True(knight.arrowObj.activeSelf && knight.arrowSource.isPlaying);
        knight.anim.Play("max");
        Engine.Step();
        Assert.Empty(knight.anim.triggers);
        CallEvent(knight, "OffArrow");
        See(false);
        // After OffArrow and hiding the page, the arrow is gone and the march has stopped.
        Assert.False(knight.arrowObj.activeSelf || knight.audioSource.isPlaying);
    }

    [Fact]
    public void GirlSpinsOrWavesOneAtATime()
    {
        // The animator sits on a child named "Girl", which is why GetComponentInChildren finds it.
        var girl = PageScene.Build<GirlController>(g => Scenes.Add<Animator>("Girl", g.transform));
        var anim = girl.GetComponentInChildren<Animator>();
        Engine.Step();
        See(true);
        girl.Circle();
        girl.Hand();
        Assert.Equal(new[] { "circle" }, anim.triggers);
        anim.Play("Circle");
        Engine.Run(1f);
        girl.Hand();
        Assert.Contains("hand", anim.triggers);
        // Clearing the list means the next Contains check sees only triggers set after the page
        // returns.
        anim.triggers.Clear();
        See(false);
        See(true);
        girl.Circle();
        Assert.Contains("circle", anim.triggers);
    }

    [Fact]
    public void DiplodocusEatsTheTreeFromIdle()
    {
        var dino = PageScene.Build<DiplodockController>(d => d.audioSrcForBush.clip = Clip("bush"));
        Engine.Step();
        See(true);
        // The theme starts when the page is shown, with no call on the controller.
        Assert.True(ThemePlays);
        dino.Eat();
        // Eat is ignored until the animator is in the idle state.
        Assert.Empty(dino.anim.triggers);
        dino.anim.Play("idle");
        dino.Eat();
        Assert.Contains("eat", dino.anim.triggers);
        CallEvent(dino, "TreeOn");
        CallEvent(dino, "LeafsOn");
        CallEvent(dino, "PlayBushSound");
        // TreeOn, LeafsOn and PlayBushSound show the tree, start the leaf particles and play the
        // bush sound.
        Assert.True(dino.treeObj.activeSelf && dino.leafSystem.isPlaying && dino.audioSrcForBush.isPlaying);
        dino.anim.Play("eat");
        Engine.Step();
        Assert.Empty(dino.anim.triggers);
        See(false);
        Assert.False(ThemePlays || dino.anim.enabled);
    }

    [Fact]
    public void GardenSongPullsTheCarrotAndLinksItsVideo()
    {
        var garden = PageScene.Build<OgorodController>(o => Song(o.karokeObj));
        SingsWithThePage(garden.karokeObj, garden.anim);
        CallEvent(garden, "MotherOn");
        CallEvent(garden, "Cat2On");
        Assert.True(garden.carrotMother.activeSelf && garden.carrotCat2.activeSelf);
        CallEvent(garden, "MotherOff");
        Assert.False(garden.carrotMother.activeSelf);
        garden.GoYoutube();
        // Single also requires that exactly one URL was opened.
        Assert.StartsWith("https://www.youtube.com/", Engine.OpenedURLs.Single());
    }

    [Fact]
    public void BallerinaBowsAndPirouettes()
    {
        var ballerina = PageScene.Build<BallerinaController>(b => b.audioSource.clip = Clip("waltz", 30));
        Engine.Step();
        See(true);
        Assert.True(ballerina.audioSource.isPlaying);
        ballerina.Bow();
        ballerina.Pir();
        Assert.Equal(new[] { "pir" }, ballerina.anim.triggers);
        ballerina.anim.Play("Pir");
        Engine.Step();
        Assert.Empty(ballerina.anim.triggers);
        See(false);
        Assert.False(ballerina.audioSource.isPlaying || ballerina.anim.enabled);
    }

    [Fact]
    public void GasSongLightsTheFlameAgainWhenThePageReturns()
    {
        var gas = PageScene.Build<GazController>(g => Song(g.karokeObj));
        SingsWithThePage(gas.karokeObj, gas.anim);
        CallEvent(gas, "ObjOff");
        CallEvent(gas, "GazOn");
        Assert.True(!gas.obj.activeSelf && gas.gazObj.isPlaying);
        // The flame is stopped by hand so that the check below proves the page's return lights it
        // again.
        gas.gazObj.Stop();
        See(false);
        See(true);
        Assert.True(gas.gazObj.isPlaying);
    }

    [Fact]
    public void BreadSongBakesWithSmoke()
    {
        var bread = PageScene.Build<HlebController>(h => Song(h.karokeObj));
        SingsWithThePage(bread.karokeObj, bread.anim);
        CallEvent(bread, "BreadOn");
        Assert.True(bread.obj.activeSelf && bread.smokeObj.isPlaying);
        bread.smokeObj.Stop();
        See(false);
        See(true);
        Assert.True(bread.smokeObj.isPlaying);
        CallEvent(bread, "BreadOff");
        See(false);
        See(true);
        // After BreadOff, returning to the page no longer restarts the smoke or shows the bread.
        Assert.False(bread.smokeObj.isPlaying || bread.obj.activeSelf);
    }

    [Fact]
    public void HorseScenePlaysItsSoundWhenSeen()
    {
        // With playOnAwake off, the hooves can only start when the controller plays them.
        var horse = PageScene.Build<HorseSceneController>(h => { var a = h.gameObject.AddComponent<AudioSource>(); a.clip = Clip("hooves", 30); a.playOnAwake = false; });
        Engine.Step();
        Assert.False(horse.GetComponent<AudioSource>().isPlaying);
        See(true);
        Engine.Run(1f);
        See(false);
        Assert.False(horse.roadRenderer.enabled || horse.GetComponent<AudioSource>().isPlaying);
        See(true);
        // A time of at least one second after a second of play shows the sound resumed where it
        // paused instead of restarting.
        Assert.True(horse.GetComponent<AudioSource>().isPlaying && horse.GetComponent<AudioSource>().time >= 1f);
    }

    [Fact]
    public void FridgeSongLinksItsVideo()
    {
        var fridge = PageScene.Build<HolodilnikController>(h => Song(h.karokeObj));
        SingsWithThePage(fridge.karokeObj, fridge.anim);
        fridge.GoYoutube();
        // The opened link must contain this page's video id.
        Assert.Contains("NRgd0-jhkEw", Engine.OpenedURLs.Single());
    }

    [Fact]
    public void TeethSongFollowsThePage()
    {
        var teeth = PageScene.Build<ZubiController>(z => Song(z.karokeObj));
        SingsWithThePage(teeth.karokeObj, teeth.anim);
    }

    [Fact]
    public void MasterSongFollowsThePage()
    {
        // Its first line starts with the song: the strips fail until it plays, and the frames go on.
        var master = PageScene.Build<MasterController>(m => { Song(m.karokeObj); m.karokeObj.strParametres[0].stringStartTime = 0; });
        SingsWithThePage(master.karokeObj, master.anim);
    }

    [Fact]
    public void RaccoonNoticesTheBallInItsGoal()
    {
        var raccoon = PageScene.Build<RaccoonController>();
        // The goal's trigger reports to the raccoon through objScript.
        var goal = Scenes.Add<OnTriggerIn>("Goal");
        goal.objScript = raccoon;
        Touch(goal, "stone");
        // A stone entering the goal does not count; only the ball sets isBallEnter.
        Assert.False(raccoon.isBallEnter);
        Touch(goal, "ball");
        Assert.True(raccoon.isBallEnter);
    }
}

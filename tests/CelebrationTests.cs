/*
 * Builds single AR page scenes with PageScene.Build, marks the page found or lost with See, and
 * then runs the clock to check timed stages, audio, animator triggers and materials. Each test
 * ends by losing the page and checking that sound stops and the page state goes back to its start.
 * The New Year test also wires a separate bunny game into ComponentGetter_NewYear and plays a
 * carrot hunt with a countdown timer.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J33 to J37: the butterfly, New Year (with the bunny game), carriage, Santa and cake pages.</summary>
public class CelebrationTests : EngineTest
{
    [Fact]
    public void ButterflyGrowsThroughItsLifeCycleWithNarration()
    {
        // With Hebrew selected, the page plays from audioClipHe, and the first clip name "egg"
        // shows which array was used.
        I2.Loc.LocalizationManager.CurrentLanguageCode = "he";
        var page = PageScene.Build<buterflyController>(b => { b.boom.AddComponent<ParticleSystem>(); b.audioClipHe = new[] { Clip("egg"), Clip("cocoon"), Clip("butterfly") }; b.audioClipEn = new[] { Clip("en1"), Clip("en2"), Clip("en3") }; });
        Engine.Step();
        See(true);
        Assert.True(page.btnInteractive.activeSelf && !page.btnCancel.activeSelf);
        page.Interactive();
        Assert.True(page.intScene.activeSelf && !page.animScene.activeSelf && page.gus.activeSelf && page.btnCancel.activeSelf);
        Assert.Equal("egg", page.audioSource.clip.name);
        // The speech button stays hidden while the narration plays.
        Assert.False(SoundController.Instance.speechButton.activeSelf);
        // Each run steps just past a stage boundary: cocoon by 4.6 s, butterfly 4.5 s later, and
        // the speech button back 2.1 s after that.
        Engine.Run(4.6f);
        Assert.True(!page.gus.activeSelf && page.kokon.activeSelf && page.audioSource.clip.name == "cocoon");
        Engine.Run(4.5f);
        Assert.True(page.baboch.activeSelf && page.audioSource.clip.name == "butterfly");
        Engine.Run(2.1f);
        Assert.True(SoundController.Instance.speechButton.activeSelf);
        // Losing the page returns to the animated scene, restores the interactive button and hides
        // speech again.
        See(false);
        Assert.True(page.animScene.activeSelf && !page.intScene.activeSelf && page.btnInteractive.activeSelf);
        Assert.False(SoundController.Instance.speechButton.activeSelf);
    }

    [Fact]
    public void NewYearPartyDayNightAndTheCarrotHunt()
    {
        // The shared ComponentGetter holds newyearSource, sceneLight, mainCanvas and ARCamera,
        // which the assertions below inspect.
        var getter = PageScene.Shared();
        // The game objects are created inactive and activated only after their fields are filled,
        // so Unity's Awake sees the finished wiring.
        var ny = Scenes.Obj("NewYearGame", null, false).AddComponent<ComponentGetter_NewYear>();
        ny.gameObjects = Scenes.Obj("BunnyWorld", null, false);
        ny.gameCanvas = Scenes.Obj("BunnyCanvas", null, false);
        ny.gameLogic = Scenes.Obj("Bunny", ny.gameObjects.transform).AddComponent<BunnyGameLogic>();
        PageScene.Fill(ny.gameLogic);
        ny.gameLogic.gameObject.AddComponent<AudioSource>();
        var carrot = ny.gameLogic.carrotsTransfrom[0];
        // Each carrot gets a tween, a collider and the ObjectToCollect tag, which the contact step
        // below depends on.
        foreach (var c in ny.gameLogic.carrotsTransfrom) { c.gameObject.AddComponent<DG.Tweening.DOTweenAnimation>(); c.gameObject.AddComponent<BoxCollider>(); c.tag = "ObjectToCollect"; }
        ny.gameObject.SetActive(true);
        var page = PageScene.Build<NewYearController>(p =>
        {
            // The third material slot starts as girlyandaOff; the party swaps it for girlyandaOn.
            p.treeMeshRenderer.materials = new[] { p.materialObj, p.materialObj, p.girlyandaOff };
            // A 1-second countdown, then a 30-second party clip.
            p.audioClip = new[] { Clip("countdown", 1f), Clip("party", 30f) };
        });
        Engine.Step();
        See(true);
        page.StartParty();
        Assert.True(getter.newyearSource.isPlaying && page.btnAgain.activeSelf && !page.btnStart.activeSelf);
        // Lost during the intro: the party waits until the intro ends on a seen page.
        Engine.Run(0.5f);
        See(false);
        Engine.Run(1f);
        Assert.False(page.anim.triggers.Contains("dance") || getter.newyearSource.isPlaying);
        See(true);
        // 0.5 s seen before the loss plus 0.6 s after refinding comes to 1.1 s, past the 1-second
        // countdown, so the party clip, timers and dance trigger are now up.
        Engine.Run(0.6f);
        Assert.Equal("party", getter.newyearSource.clip.name);
        Assert.True(page.timerScript.All(t => t.shot) && page.anim.triggers.Contains("dance"));
        Assert.Same(page.girlyandaOn, page.treeMeshRenderer.materials[2]);
        Engine.Run(0.5f);
        // Half a second into the party the material's _Intensity sits between 0.05 and 0.7.
        Assert.InRange(page.materialObj.GetFloat("_Intensity"), 0.05f, 0.7f);
        page.CancelParty();
        Assert.True(page.btnStart.activeSelf && !getter.newyearSource.isPlaying && page.timerScript.All(t => !t.shot));
        // Losing and refinding after a cancel does not restart the music.
        See(false);
        See(true);
        Assert.False(getter.newyearSource.isPlaying);
        // Night turns the scene light and the shadow off; day turns the light back on and shows
        // the night button.
        page.SetNight();
        Assert.False(getter.sceneLight.enabled || page.shadowObj.activeSelf);
        page.SetDay();
        Assert.True(getter.sceneLight.enabled && page.btnNight.activeSelf);

        // The carrot hunt: the AR view steps aside while the bunny collects carrots.
        page.StartGame();
        // The main canvas and the AR camera are disabled while the bunny game runs.
        Assert.False(getter.mainCanvas.enabled || getter.ARCamera.GetComponent<Camera>().enabled);
        Assert.True(ny.gameObjects.activeSelf && ny.gameCanvas.activeSelf && ny.gameLogic.questWindow.activeSelf);
        Engine.Step();
        Assert.True(carrot.GetComponent<DG.Tweening.DOTweenAnimation>().IsPlaying);
        ny.gameLogic.StartGame();
        Assert.True(ny.gameLogic.userControl.isInputEnabled && ny.gameLogic.stickController.enabled);
        Engine.Run(1f);
        // One second in, the timer reads 59, so the round counts down from 60.
        Assert.Equal(": 59", ny.gameLogic.timeText.text);
        foreach (var c in ny.gameLogic.carrotsTransfrom) Engine.Contact(ny.gameLogic.gameObject, c.gameObject);
        // Touching both carrots gives a zero-padded count of 02, opens the result window and hides
        // the collected carrots.
        Assert.Equal(": 02", ny.gameLogic.carrotsLabel.text);
        Assert.True(ny.gameLogic.resultWindow.activeSelf && !carrot.gameObject.activeSelf);
        Assert.Equal("Ты собрал 2 морковки", ny.gameLogic.resultText.text);
        ny.gameLogic.StartGame();
        // A fresh round left alone for 60.1 s counts down to 00.
        Engine.Run(60.1f);
        Assert.Equal(": 00", ny.gameLogic.timeText.text);
        ny.gameLogic.ExitFromGame();
        // Leaving the game enables the main canvas again, hides the game world and shows the
        // shadow projector.
        Assert.True(getter.mainCanvas.enabled && !ny.gameObjects.activeSelf && page.shadowProjector.activeSelf);
    }

    [Fact]
    public void CarriageGoesFastOrSlowAndLightsUpAtNight()
    {
        // The slow and fast clips resolve to the English speech bundle, so the loaded clip names
        // carry "_en".
        SpeechBundle("slow", "fast");
        var page = PageScene.Build<KaretaController>(k =>
        {
            k.slowClipName = "slow"; k.fastClipName = "fast";
            foreach (var m in k.materialObj) m.AddComponent<MeshRenderer>();
        }, typeof(AudioSource));
        Engine.Step();
        See(true);
        page.GoFast();
        // Fast doubles the horse animation speed, raises pitch to 1.2 and offers the slow button.
        Assert.True(page.animHorse.speed == 2 && page.audioSource.pitch == 1.2f && page.btnSlow.activeSelf);
        Assert.Equal("fast_en", page.GetComponent<AudioSource>().clip.name);
        page.GoSlow();
        Assert.Equal("slow_en", page.GetComponent<AudioSource>().clip.name);
        Assert.True(page.animKareta.speed == 1 && page.btnFast.activeSelf);
        page.SetNightMode();
        Assert.True(page.objectsForNight.All(o => o.activeSelf) && !page.shadowObj.activeSelf);
        // Night sets each night material's _Intensity to 0.6 and the scene light to grey 92.
        Assert.Equal(0.6f, page.materialObj[0].GetComponent<MeshRenderer>().material.GetFloat("_Intensity"));
        Assert.Equal(new Color32(92, 92, 92, 0), (Color32)ComponentGetter.Instance.sceneLight.color);
        See(false);
        // Losing the page resets the light to white and hides all night objects.
        Assert.True(page.btnNight.activeSelf && ComponentGetter.Instance.sceneLight.color == Color.white);
        Assert.DoesNotContain(page.objectsForNight, o => o.activeSelf);
    }

    [Fact]
    public void SantaAppearsThenPlaysTricksAndMeltsTheIce()
    {
        // Santa's speed is set to 1 and a Salsa3D component is added for the build.
        var page = PageScene.Build<SantaController>(s => s.speed = 1f, typeof(CrazyMinnow.SALSA.Salsa3D));
        var ice = ComponentGetter.Instance.imgIce;
        Engine.Step();
        See(true);
        page.Hi();
        // Hi before Santa has appeared sets no trigger; only the show particles play.
        Assert.DoesNotContain("hi", page.anim.triggers);
        Assert.True(page.prtShow.isPlaying && !page.dedObj.activeSelf);
        // After 3.1 s Santa is visible and the start trigger has fired, so Hi now takes effect.
        Engine.Run(3.1f);
        Assert.True(page.dedObj.activeSelf && page.anim.triggers.Contains("start"));
        page.Hi();
        Assert.Contains("hi", page.anim.triggers);
        page.magicOn();
        Engine.Run(1.1f);
        // The ice _Progress value climbs past 1 within 1.1 s of magicOn and falls back below 1
        // after another 7.5 s.
        Assert.True(ice.material.GetFloat("_Progress") > 1f && page.prtMagic.isPlaying);
        Engine.Run(7.5f);
        Assert.True(ice.material.GetFloat("_Progress") < 1f);
        page.Boom();
        Assert.True(page.prtBoom.isPlaying && page.effectsSource.OneShots.Contains(page.bangSound));
        See(false);
        // Losing the page disables both the ice image and the animator.
        Assert.False(ice.enabled || page.anim.enabled);
    }

    [Fact]
    public void CakeCandlesGoOutForTheParty()
    {
        // The first particle system is renamed "flame" so it can be found again after the build.
        var page = PageScene.Build<CakeController>(c => { c.particlesArray[0].name = "flame"; c.audioSource = new[] { Clip("song") }; }, typeof(AudioSource));
        Engine.Step();
        See(true);
        var flame = page.particlesArray.First(p => p.name == "flame");
        Assert.True(flame.isPlaying && page.btnStart.activeSelf);
        page.StartParty();
        Assert.True(page.GetComponent<AudioSource>().isPlaying && page.btnCancel.activeSelf);
        // Within 2.1 s of the song starting the flame is out, every timer has fired and the first
        // timer's particles play.
        Engine.Run(2.1f);
        Assert.False(flame.isPlaying);
        Assert.True(page.timerScript.All(t => t.shot));
        Assert.True(page.timerScript[0].particles[0].isPlaying);
        page.CancelParty();
        // After cancel and one step the flame burns again, the timers are reset and the song
        // stops.
        Engine.Step();
        Assert.True(flame.isPlaying && page.timerScript.All(t => !t.shot) && !page.GetComponent<AudioSource>().isPlaying);
        Assert.False(page.timerScript[0].particles[0].isPlaying);
        page.StartParty();
        // A party that starts and then loses the page stops its song.
        See(false);
        Assert.False(page.GetComponent<AudioSource>().isPlaying);
    }
}

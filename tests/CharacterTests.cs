/*
 * Builds character page scenes with PageScene.Build and drives them through their public actions,
 * through animation events fired by CallEvent, and through forced animator states with anim.Play.
 * The assertions check triggers, audio one-shots, transforms and visibility, including actions
 * that are refused while an animation is still running. Losing the page with See(false) must stop
 * sound and restore the page to its day or idle state. Helper components such as TankAnimation and
 * DinoAnomation get their own small scenes.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Image = UnityEngine.UI.Image;

/// <summary>J44 to J49: tank, car, elephant, peacock, dinosaur and egg pages.</summary>
public class CharacterTests : EngineTest
{
    [Fact]
    public void TankTurnsItsTurretWithinItsArcAndFires()
    {
        // A shot clip and a 30-second motor clip that keeps playing while the turret turns.
        var tank = PageScene.Build<TankController>(t => t.audioArray = new[] { Clip("shot"), Clip("motor", 30) }, typeof(AudioSource));
        Engine.Step();
        See(true);
        var audio = tank.GetComponent<AudioSource>();
        tank.PressLeft();
        Assert.True(audio.isPlaying && audio.clip.name == "motor");
        Engine.Run(3f);
        // Three seconds of turning left bring the turret yaw near 290 degrees; the window is 289.5
        // to 291.5.
        Assert.InRange(tank.bash.transform.localEulerAngles.y, 289.5f, 291.5f);
        tank.CancelLeft();
        Assert.False(audio.isPlaying);
        tank.PressRight();
        Engine.Run(0.5f);
        // Half a second of turning right from there raises the yaw above 290.
        Assert.True(tank.bash.transform.localEulerAngles.y > 290f);
        tank.Shot();
        // A second shot while the first is firing adds no trigger and no sound.
        tank.Shot();
        Assert.Single(tank.anim.triggers);
        Assert.Single(audio.OneShots);
        float turret = tank.bash.transform.localEulerAngles.y;
        tank.PressRight();
        Engine.Step();
        // During the firing animation the turret does not turn.
        Assert.Equal(turret, tank.bash.transform.localEulerAngles.y);
        tank.anim.Play("Fire");
        // Once the animator is in Fire and 1.1 s has passed, a shot is taken again and a second
        // one-shot plays.
        Engine.Run(1.1f);
        tank.Shot();
        Assert.Equal(2, audio.OneShots.Count);
        tank.PressLeft();
        See(false);
        Assert.False(audio.isPlaying);
        // A shell built inactive with an inactive Fire particle child; the Boom animation event
        // plays it, and the true argument lets the lookup find inactive children.
        var shell = Scenes.Obj("Shell", null, false);
        var boom = shell.AddComponent<TankAnimation>();
        Scenes.Add<ParticleSystem>("Fire", shell.transform, false);
        shell.SetActive(true);
        CallEvent(boom, "Boom");
        Assert.True(shell.GetComponentInChildren<ParticleSystem>(true).isPlaying);
    }

    [Fact]
    public void CarRidesOnIceAtNightAndHonks()
    {
        // One lamp as the only night object, and a 30-second engine clip.
        var car = PageScene.Build<CarSceneController>(c => { c.objectsForNight = new[] { Scenes.Obj("Lamp", c.transform) }; c.GetComponent<AudioSource>().clip = Clip("engine", 30); }, typeof(AudioSource));
        Engine.Step();
        See(true);
        // The car starts in the Ride state on the summer background, with the winter button shown.
        Assert.True(car.carAnimator.GetCurrentAnimatorStateInfo(0).IsName("Ride") && car.summerBackground.activeSelf && car.btnWinter.activeSelf);
        car.SetIceMode();
        Assert.Same(car.iceTexture, car.roadRenderer.material.mainTexture);
        Assert.True(car.carAnimator.GetCurrentAnimatorStateInfo(0).IsName("RideOnIce") && car.iceBackground.activeSelf && car.btnSummer.activeSelf);
        car.SetNightMode();
        Assert.True(car.objectsForNight[0].activeSelf && car.btnDay.activeSelf && !car.shadowProj.activeSelf);
        // Night turns the scene light black.
        Assert.Equal(Color.black, ComponentGetter.Instance.sceneLight.color);
        car.claksonSource.clip = Clip("honk");
        car.MakeClakson();
        Assert.True(car.claksonSource.isPlaying);
        See(false);
        // Losing the page restores the road texture, night button and lamp, stops the engine and
        // sets isIceMode back to 0.
        Assert.True(car.roadRenderer.material.mainTexture == car.roadTexture && car.btnNight.activeSelf && !car.objectsForNight[0].activeSelf);
        Assert.False(car.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(0, car.isIceMode);
    }

    [Fact]
    public void ElephantStandsOnItsHandsAndSpinsTheHoop()
    {
        var elephant = PageScene.Build<ElephantSceneController>();
        Engine.Step();
        See(true);
        // Finding the page starts the theme and shows the arena objects.
        Assert.True(ThemePlays && ComponentGetter.Instance.arenaObjectsToOff.activeSelf);
        Assert.Same(elephant.handImg, elephant.poseButtonImg.sprite);
        elephant.ChangeHoopState();
        Assert.True(elephant.hoopObject.activeSelf && elephant.heroAnimator.GetBool("EnableHoop"));
        // Switching to the hands pose fires GoToHands, hides the hoop and its button, and swaps
        // the pose sprite to legsImg; the second call reverses each of these.
        elephant.ChangePos();
        Assert.True(elephant.heroAnimator.triggers.Contains("GoToHands") && !elephant.hoopObject.activeSelf && !elephant.hoopButton.activeSelf);
        Assert.Same(elephant.legsImg, elephant.poseButtonImg.sprite);
        elephant.ChangePos();
        Assert.True(elephant.heroAnimator.triggers.Contains("GoToLegs") && elephant.hoopObject.activeSelf && elephant.hoopButton.activeSelf);
        See(false);
        Assert.False(ThemePlays || elephant.heroAnimator.enabled || ComponentGetter.Instance.arenaObjectsToOff.activeSelf);
    }

    [Fact]
    public void PeacockDancesOverTheTheme()
    {
        var getter = PageScene.Shared();
        // mainThemeSource is cleared and the dance clip lasts 3 s.
        var peacock = PageScene.Build<PeacockController>(p => { p.mainThemeSource = null; p.audioSource.clip = Clip("dance", 3); });
        Engine.Step();
        See(true);
        // The arena objects are moved under the peacock when it is found.
        Assert.True(ThemePlays && getter.arenaObjectsToOff.transform.parent == peacock.transform);
        peacock.Dance();
        // Dance stops the theme.
        Assert.True(peacock.anim.triggers.Contains("dance") && peacock.audioSource.isPlaying && !ThemePlays);
        peacock.anim.Play("dance");
        Engine.Step();
        // Once the animator reaches the dance state, a step clears the pending trigger.
        Assert.DoesNotContain("dance", peacock.anim.triggers);
        See(false);
        Assert.False(peacock.audioSource.isPlaying || getter.arenaObjectsToOff.activeSelf);
        See(true);
        // Refinding resumes the dance sound; the theme waits for the ResumeMainTheme event.
        Assert.True(peacock.audioSource.isPlaying && !ThemePlays);
        CallEvent(peacock, "ResumeMainTheme");
        Assert.True(ThemePlays);
    }

    [Fact]
    public void DinosaurWalksAlongItsPathIdlesAndCries()
    {
        var dino = PageScene.Build<DinosaurController>(d =>
        {
            var path = Scenes.Obj("Path", d.transform);
            // Two points 10 units apart walked over 10 s put the dinosaur near x = 1 after one
            // second.
            Scenes.Obj("A", path.transform).transform.localPosition = new Vector3(0, 0, 0);
            Scenes.Obj("B", path.transform).transform.localPosition = new Vector3(10, 0, 0);
            d.splineWalker.splines = new[] { path.transform };
            d.splineWalker.duration = 10f;
        });
        var walker = dino.splineWalker;
        Engine.Step();
        See(true);
        // The walker stays disabled until Walk.
        Assert.False(walker.enabled);
        Assert.True(dino.btnWalk.activeSelf && !dino.btnIdle.activeSelf);
        dino.Walk();
        dino.mainAnimator.Play("Walk");
        Engine.Run(1f);
        Assert.InRange(walker.transform.position.x, 0.5f, 1.5f);
        dino.Idle();
        Assert.False(walker.enabled);
        Assert.Contains("StartIdle", dino.mainAnimator.triggers);
        dino.Cry();
        dino.mainAnimator.Play("Cry");
        dino.Walk();
        // Walk is ignored while the Cry state plays; after a second it fires StartWalk.
        Assert.DoesNotContain("StartWalk", dino.mainAnimator.triggers);
        Engine.Run(1f);
        dino.Walk();
        Assert.Contains("StartWalk", dino.mainAnimator.triggers);

        // The sound helper swaps the walk and idle buttons on WalkOn, and on CrySound plays its
        // clip as the single one-shot.
        var sounds = Scenes.Obj("DinoModel", null, false).AddComponent<DinoAnomation>();
        PageScene.Fill(sounds);
        sounds.gameObject.SetActive(true);
        CallEvent(sounds, "WalkOn");
        Assert.True(sounds.btnIdle.activeSelf && !sounds.btnWalk.activeSelf);
        CallEvent(sounds, "CrySound");
        Assert.Same(sounds.audioClip, sounds.audioSource.OneShots.Single());
    }

    [Fact]
    public void EggHatchesAndStartsAgain()
    {
        var egg = PageScene.Build<EggController>(e => e.audioSrc.clip = Clip("crack"));
        Engine.Step();
        See(true);
        Assert.True(ThemePlays);
        egg.anim.Play("idleEgg", 0);
        Engine.Step();
        // With the animator in idleEgg, the Go button is offered.
        Assert.True(egg.btnGo.activeSelf && !egg.btnAgain.activeSelf);
        egg.Go();
        Assert.True(egg.anim.triggers.Contains("go") && !egg.btnGo.activeSelf);
        egg.anim.Play("egg", 0);
        CallEvent(egg, "DinoOn");
        // DinoOn swaps the whole egg for the dinosaur and the left half, and plays the crack clip.
        Assert.True(egg.dinoObj.activeSelf && !egg.eggObj.activeSelf && egg.eggObjLeft.activeSelf && egg.audioSrc.isPlaying);
        egg.anim.Play("eat", 1);
        Engine.Step();
        // The eat state on layer 1 brings up the Again button.
        Assert.True(egg.btnAgain.activeSelf && !egg.btnGo.activeSelf);
        egg.Again();
        // Again sets the start bool and restores the egg and its shadow.
        Assert.True(egg.anim.GetBool("start") && egg.eggObj.activeSelf && !egg.dinoObj.activeSelf && egg.shadObj1.activeSelf);
        See(false);
        Assert.False(egg.anim.enabled || ThemePlays);
    }
}

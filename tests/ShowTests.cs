/*
 * Eight facts each build one show page controller with a setup callback and extra components. They
 * check its button methods, the animation events called through CallEvent, and what See(false)
 * stops or hides. Several assert a guard: a call is ignored until anim.Play has put the animator
 * in a given state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J50 to J57: robot, rocket, bear, plesiosaur, unicorn, ship, cosmonaut and pterodactyl pages.</summary>
public class ShowTests : EngineTest
{
    [Fact]
    public void RobotFliesAndCarriesTheBoxOneMoveAtATime()
    {
        // audioSource here is a clip array, fly at index 0 and box at index 1, and a Jet particle
        // child is added for the flight.
        var robot = PageScene.Build<RobotController>(r => { Scenes.Add<ParticleSystem>("Jet", r.transform); r.audioSource = new[] { Clip("fly"), Clip("box") }; }, typeof(Animator), typeof(AudioSource));
        var anim = robot.GetComponent<Animator>();
        var jet = robot.GetComponentInChildren<ParticleSystem>();
        Engine.Step();
        See(true);
        robot.Fly();
        Assert.True(anim.triggers.Contains("fly") && jet.isPlaying && robot.GetComponent<AudioSource>().clip.name == "fly");
        anim.triggers.Clear();
        // Box is ignored right after Fly; after the animator plays Fly for 1 s it fires box and
        // stops the jet.
        robot.Box();
        Assert.Empty(anim.triggers);
        anim.Play("Fly");
        Engine.Run(1f);
        robot.Box();
        Assert.True(anim.triggers.Contains("box") && !jet.isPlaying);
        CallEvent(robot, "TakeBox");
        Assert.Equal("box", robot.GetComponent<AudioSource>().clip.name);
        // After Idle and the page leaving and returning, Fly works again.
        anim.Play("Idle");
        See(false);
        See(true);
        robot.Fly();
        Assert.Contains("fly", anim.triggers);
    }

    [Fact]
    public void RocketStartsAndIsResetToItsPad()
    {
        var space = PageScene.Build<SpaceController>(null, typeof(Animation));
        var rocket = space.rocketObj.transform;
        // The rocket's position before the first Step is what ResetRocket restores later.
        rocket.position = new Vector3(1, 2, 3);
        Engine.Step();
        See(true);
        space.StartRocket();
        var animation = space.GetComponent<Animation>();
        Assert.True(animation.isPlaying && animation.playing == "StartAnimation 1" && space.btnCancel.activeSelf && !space.plane.activeSelf);
        // The rocket and its spline are moved mid-flight, and the animation must still be playing
        // after 2 s away.
        rocket.position = new Vector3(0, 50, 0);
        space.splineMovement.progress = 0.5f; space.splineMovement.currentSpline = 1;
        See(false);
        Engine.Run(2f);
        See(true);
        Assert.True(animation.isPlaying);
        // ResetRocket restores (1, 2, 3), stops the animation, disables the spline and zeroes its
        // progress and index, and brings back the start button and shadow.
        space.ResetRocket();
        Assert.Equal(new Vector3(1, 2, 3), rocket.position);
        Assert.True(!animation.isPlaying && !space.splineMovement.enabled && space.splineMovement.progress == 0 && space.splineMovement.currentSpline == 0);
        Assert.True(space.btnStart.activeSelf && space.shadowObj.activeSelf && !space.spaceEnv.activeSelf);
    }

    [Fact]
    public void BearMovesByItselfAndShowsTheKremlin()
    {
        var bear = PageScene.Build<BearController>();
        bear.bearAnimator.Play("Default", 1);
        Engine.Step();
        See(true);
        // With no input, one trigger fires by 2.1 s and a second by 4.1 s.
        Engine.Run(2.1f);
        Assert.Single(bear.bearAnimator.triggers);
        Engine.Run(2f);
        Assert.Equal(2, bear.bearAnimator.triggers.Count);
        // SwitchContent toggles between the Kremlin and bear content on each call.
        bear.SwitchContent();
        Assert.True(bear.kremlinContent.activeSelf && !bear.bearContent.activeSelf);
        bear.SwitchContent();
        Assert.True(bear.bearContent.activeSelf);
        See(false);
        Assert.False(bear.bearAnimator.enabled);
    }

    [Fact]
    public void PlesiosaurJumpsFromIdleWithSplashes()
    {
        var plesio = PageScene.Build<PlezeosavrController>(p => p.gameObject.AddComponent<AudioSource>().clip = Clip("sea", 30));
        Engine.Step();
        See(true);
        Assert.True(plesio.GetComponent<AudioSource>().isPlaying && plesio.anim.enabled);
        // Jump is ignored until the animator plays idle; once it does, it fires jump and stops
        // splashIdle.
        plesio.Jump();
        Assert.DoesNotContain("jump", plesio.anim.triggers);
        plesio.anim.Play("idle");
        plesio.splashIdle.Play();
        plesio.Jump();
        Assert.True(plesio.anim.triggers.Contains("jump") && !plesio.splashIdle.isPlaying);
        CallEvent(plesio, "SlowMo");
        // SlowMo sets the animator speed to 0.3.
        Assert.Equal(0.3f, plesio.anim.GetFloat("speed"));
        CallEvent(plesio, "SplashDownOn");
        CallEvent(plesio, "PlayWaterDownSound");
        Assert.True(plesio.splashObjLow.isPlaying && plesio.GetComponent<AudioSource>().OneShots.Contains(plesio.downWaterClip));
        // Once the animator is in jump, one Step shows jumpButton, and no new jump trigger has
        // been added.
        plesio.anim.Play("jump");
        Engine.Step();
        Assert.True(plesio.jumpButton.activeSelf && !plesio.anim.triggers.Contains("jump"));
        See(false);
        Assert.False(plesio.GetComponent<AudioSource>().isPlaying || plesio.anim.enabled);
    }

    [Fact]
    public void UnicornKicksRunsAndMakesRainbows()
    {
        var unicorn = PageScene.Build<UnicornController>(u => { foreach (var o in u.particleStar.Concat(u.particleRainbow)) o.AddComponent<ParticleSystem>(); }, typeof(Animator));
        var anim = unicorn.GetComponent<Animator>();
        Engine.Step();
        See(true);
        unicorn.Kick();
        // Kick fires either leftKop or rightKop.
        Assert.True(anim.triggers.Contains("leftKop") || anim.triggers.Contains("rightKop"));
        unicorn.Run();
        unicorn.Run();
        Assert.Contains("run", anim.triggers);
        anim.triggers.Remove("run");
        // With run removed, Run stays ignored until the animator has played Run for 1 s.
        unicorn.Run();
        Assert.DoesNotContain("run", anim.triggers);
        anim.Play("Run");
        Engine.Run(1f);
        unicorn.Run();
        Assert.Contains("run", anim.triggers);
        // StarRight plays particleStar[1]; RainbowOn and RainbowOff start and stop every rainbow.
        CallEvent(unicorn, "RainbowOn");
        CallEvent(unicorn, "StarRight");
        Assert.True(unicorn.particleRainbow.All(r => r.GetComponent<ParticleSystem>().isPlaying) && unicorn.particleStar[1].GetComponent<ParticleSystem>().isPlaying);
        CallEvent(unicorn, "RainbowOff");
        Assert.DoesNotContain(unicorn.particleRainbow, r => r.GetComponent<ParticleSystem>().isPlaying);
        CallEvent(unicorn, "OneRun");
        // OneRun must record audioClip[0] as the only one-shot.
        Assert.Same(unicorn.audioClip[0], unicorn.audioSource.OneShots.Single());
    }

    [Fact]
    public void ShipTootsAndItsDolphinsJumpInTurn()
    {
        var ship = PageScene.Build<ShipController>(s => { foreach (var o in s.splash) o.AddComponent<ParticleSystem>(); s.audioSource = new[] { Clip("toot"), Clip("splash") }; }, typeof(Animator), typeof(AudioSource));
        var anim = ship.GetComponent<Animator>();
        Engine.Step();
        See(true);
        ship.Toot();
        Assert.Equal("toot", ship.GetComponent<AudioSource>().clip.name);
        // Successive Jumps fire jump, then jump1; after clearing, the next call fires exactly
        // jump.
        ship.Jump();
        ship.Jump();
        Assert.True(anim.triggers.Contains("jump") && anim.triggers.Contains("jump1"));
        anim.triggers.Clear();
        ship.Jump();
        Assert.Equal(new[] { "jump" }, anim.triggers);
        CallEvent(ship, "Splash1On");
        Assert.True(ship.splash[1].GetComponent<ParticleSystem>().isPlaying);
        See(false);
        // See(false) hides every dolphin.
        Assert.DoesNotContain(ship.dolphinsArray, d => d.activeSelf);
    }

    [Fact]
    public void CosmonautJumpsAndStandsAsAHero()
    {
        var cosmonaut = PageScene.Build<CosmonautController>(c => { c.audioBack.clip = Clip("space", 30); c.audioSource.clip = Clip("beep"); });
        Engine.Step();
        See(true);
        Assert.True(cosmonaut.audioBack.isPlaying);
        // After Jump and then Hero, the trigger list holds exactly stand.
        cosmonaut.Jump();
        cosmonaut.Hero();
        Assert.Equal(new[] { "stand" }, cosmonaut.anim.triggers);
        CallEvent(cosmonaut, "SpeedUp");
        Assert.Equal(3f, cosmonaut.anim.GetFloat("speed"));
        // SoundOn starts audioSource; the page leaving stops it with the background audio, and the
        // return restarts it.
        CallEvent(cosmonaut, "SoundOn");
        cosmonaut.anim.Play("Hero");
        Engine.Step();
        // In the Hero state one Step leaves no triggers.
        Assert.Empty(cosmonaut.anim.triggers);
        See(false);
        Assert.False(cosmonaut.audioBack.isPlaying || cosmonaut.audioSource.isPlaying || cosmonaut.anim.enabled);
        See(true);
        Assert.True(cosmonaut.audioSource.isPlaying);
    }

    [Fact]
    public void PterodactylFliesThroughPassingClouds()
    {
        // With cloudObj null and a Cloud prefab set, a clone is spawned; speed 100 moves it fast
        // enough for the 1.1 s checks below.
        var ptero = PageScene.Build<PterodactilController>(p => { p.cloudPrafab = Engine.Prefab("Cloud"); p.cloudObj = null; p.speed = 100f; p.audioSrc.clip = Clip("wind", 30); });
        Engine.Step();
        See(true);
        var cloud = ptero.cloudObj;
        Assert.Equal("Cloud(Clone)", cloud.name);
        // The clone starts between local z 40 and 50.
        Assert.InRange(cloud.transform.localPosition.z, 40f, 50f);
        Assert.Empty(Debug.Errors);
        Engine.Run(0.5f);
        // After 0.5 s the cloud has moved below z 50; by 1.1 s it is destroyed and a new cloudObj
        // exists.
        Assert.True(cloud.transform.localPosition.z < 50f);
        Engine.Run(0.6f);
        Assert.False(cloud);
        Assert.True(ptero.cloudObj);
        // Bochka is ignored until the animator plays fly.
        ptero.Bochka();
        Assert.Empty(ptero.anim.triggers);
        ptero.anim.Play("fly");
        ptero.Bochka();
        Assert.Contains("bochka", ptero.anim.triggers);
        // One second after See(false) the cloud is hidden and the animator is disabled.
        See(false);
        Engine.Run(1f);
        Assert.False(ptero.cloudObj.activeSelf || ptero.anim.enabled);
    }
}

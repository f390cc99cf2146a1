/*
 * Tests the small behaviours that pages are made of: animation-event effects, random idle
 * triggers, looping clouds and backgrounds, spinning particles and arrows, a light-up button, the
 * FPS label, a run sound and hand IK. Each component is made on an inactive object, filled by
 * PageScene and configured before the object is activated. The test then advances engine time and
 * checks transforms, triggers, labels or audio.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>J73 to J78: the small behaviours that pages are made of.</summary>
public class BehaviourTests : EngineTest
{
    /// <summary>
    /// The object starts inactive so that Fill and the configure delegate set the fields before
    /// activation runs the component's Awake and OnEnable.
    /// </summary>
    static T Make<T>(System.Action<T> configure = null) where T : MonoBehaviour
    {
        var go = Scenes.Obj(typeof(T).Name, null, false);
        var c = go.AddComponent<T>();
        PageScene.Fill(c);
        configure?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    [Fact]
    public void AnimationEventsAndRandomIdleTriggers()
    {
        var effects = Make<AnimationController>(a => { a.particleStar.AddComponent<ParticleSystem>(); });
        CallEvent(effects, "onFly");
        CallEvent(effects, "onMagic");
        Assert.True(effects.particleWind.All(w => w.activeSelf) && effects.particleStar.GetComponent<ParticleSystem>().isPlaying);
        CallEvent(effects, "offFly");
        CallEvent(effects, "offMagic");
        Assert.False(effects.particleWind.Any(w => w.activeSelf) || effects.particleStar.GetComponent<ParticleSystem>().isPlaying);

        var runner = Make<AnimationRunner>(r => r.toogleNames = new[] { "wave", "jump" });
        runner.animator.Play("Walk");
        // RunAnimation triggers only from Idle: from Walk, no trigger is set within 3 s, and from
        // Idle, exactly one is set, taken from toogleNames.
        runner.RunAnimation();
        Engine.Run(3f);
        Assert.Empty(runner.animator.triggers);
        runner.animator.Play("Idle");
        runner.RunAnimation();
        Engine.Run(3f);
        Assert.Single(runner.animator.triggers);
        Assert.Contains(runner.animator.triggers.Single(), runner.toogleNames);
    }

    [Fact]
    public void CloudsAndBackgroundsLoop()
    {
        // Worked example: the cloud crosses from 10 to -10 in 2 s, so it is at 0 after 1 s. It
        // then restarts, and 0.5 s into the next pass it is at 10 − 20 × 0.5 / 2 = 5.
        var cloud = Make<CloudMover>(c => { c.startPositionValue = new Vector3(10, 0, 0); c.resetPositionValue = new Vector3(-10, 0, 0); c.duration = 2f; });
        Engine.Run(1f);
        Assert.Equal(0f, cloud.transform.localPosition.x, 1);
        Engine.Run(1.5f);
        Assert.Equal(5f, cloud.transform.localPosition.x, 1);

        var camera = PageScene.Shared().ARCamera.GetComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        var strip = Scenes.Obj("Strip", null, false);
        // The three parts sit at x 0, 2 and 4, each 2 wide, so the strip loops in steps of 6.
        for (int i = 0; i < 3; i++)
        {
            var part = Scenes.Obj("Part" + i, strip.transform);
            part.transform.position = new Vector3(i * 2, 0, 0);
            part.transform.localScale = new Vector3(2, 1, 1);
            part.AddComponent<MeshRenderer>();
        }
        var scrolling = strip.AddComponent<ScrollingScript>();
        scrolling.isLooping = true;
        scrolling.speed = new Vector2(10, 0);
        strip.SetActive(true);
        Engine.Step();
        Engine.Run(1.3f);
        // At speed 10 for 1.3 s, the strip is at -13. Its first part has looped past the others,
        // from -13 to -7.
        Assert.Equal(-13f, strip.transform.position.x, 0);
        Assert.Equal(-7f, strip.transform.GetChild(0).position.x, 0);
    }

    [Fact]
    public void ParticlesAndArrowsSwing()
    {
        var sparkle = Make<ParticleRotate>(p => p.magicParticlesRotation = 30f);
        Engine.Run(1f);
        // Rotating at 30 degrees a second turns y by 30 in one second, while x stays 270.
        Assert.Equal(30f, sparkle.transform.localEulerAngles.y, 0);
        Assert.Equal(270f, sparkle.transform.localEulerAngles.x, 0);
        var arrow = Make<ArrowController>(a => { a.gameObject.AddComponent<RectTransform>(); a.rotateSpeed = 90f; });
        Engine.Run(1f);
        Assert.Equal(90f, arrow.transform.eulerAngles.z, 0);
        var aim = Make<Arrow>(a => { a.gameObject.AddComponent<RectTransform>(); a.rotateSpeed = 60f; });
        Engine.Step();
        // The arrow does not turn until isGo is set.
        Assert.Equal(0f, aim.transform.eulerAngles.z);
        aim.isGo = true;
        Engine.Step();
        Assert.NotEqual(0f, aim.transform.eulerAngles.z);
    }

    [Fact]
    public void ButtonLightsUpOnlyWhileItCanBePressed()
    {
        // The light shows on enter and hides on exit, and a button that is not interactable does
        // not light on pointer down.
        var button = Make<ButtonWithLight>(b => b.objectToShow.SetActive(false));
        button.OnPointerEnter(new PointerEventData(null));
        Assert.True(button.objectToShow.activeSelf);
        button.OnPointerExit(new PointerEventData(null));
        Assert.False(button.objectToShow.activeSelf);
        button.interactable = false;
        button.OnPointerDown(new PointerEventData(null));
        Assert.False(button.objectToShow.activeSelf);
    }

    [Fact]
    public void FpsLabelShowsTheFrameRate()
    {
        Make<FPSDisplay>();
        // Three seconds at 1/30 s steps show 30 fps, written with three zero-padded digits.
        Engine.Run(3f, 1f / 30f);
        Assert.Equal("030 fps", GUI.Labels.Single());
    }

    [Fact]
    public void RunSoundAndHandIk()
    {
        var run = Make<runScript>(r => r.gameObject.AddComponent<AudioSource>());
        Engine.Step();
        run.Run();
        // Run plays its clip as a one-shot, and StopRun stops the source.
        Assert.Same(run.audioClip, run.GetComponent<AudioSource>().OneShots.Single());
        run.StopRun();
        Assert.False(run.GetComponent<AudioSource>().isPlaying);

        var hand = Make<testAnimation>(t =>
        {
            t.anim = t.gameObject.AddComponent<Animator>();
            t.weightPos = 0.8f;
            t.target.position = new Vector3(1, 2, 3);
        });
        Engine.Step();
        // The left-hand IK goal follows the target at a weight of 0.8.
        var goal = hand.anim.ik[AvatarIKGoal.LeftHand];
        Assert.Equal(new Vector3(1, 2, 3), goal.pos);
        Assert.Equal(0.8f, goal.posWeight);
    }
}

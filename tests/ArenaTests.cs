/*
 * Tests the circus-arena pages (lion, clown, magician, monkey) and the GreenHills and Kremlin
 * pages. Each test builds one page controller with PageScene, sees the page, then calls button
 * handlers or animation events and checks triggers, active objects and positions. The arena pages
 * share objects held by the shared component getter, such as the arena animator and the objects to
 * switch off. A found page moves these under itself and turns them on, and a lost page releases
 * them and turns them off. Two tests work on GreenHills without a page: the bunny's physics and
 * reactions, and the mesh combiner.
 */
using System;
using System.Linq;
using GreenHills;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

/// <summary>J38 to J43: lion, clown, GreenHills, magician, monkey and Kremlin pages.</summary>
public class ArenaTests : EngineTest
{
    [Fact]
    public void LionJumpsThroughTheHoopWhenTheArrowIsUp()
    {
        var getter = PageScene.Shared();
        var lion = PageScene.Build<LionController>(l => { l.lion.AddComponent<Animator>(); l.animArr.AddComponent<RectTransform>(); l.mainThemeSource = null; l.animatorArena = null; });
        var anim = lion.lion.GetComponent<Animator>();
        Engine.Step();
        See(true);
        // Finding the lion page moves the shared arena animator under the lion and turns the arena
        // objects and theme on.
        Assert.Equal(lion.transform, getter.arenaAnimator.transform.parent);
        Assert.True(getter.arenaObjectsToOff.activeSelf && ThemePlays);
        anim.Play("idle");
        Engine.Step();
        // The arrow and jump button appear only once the lion is in its idle state.
        Assert.True(lion.arrowObj.activeSelf && lion.btnJump.activeSelf);
        // With the arrow at its default angle the lion gets jump, and with the arrow turned to 90
        // degrees it gets jumpf.
        lion.Jump();
        Assert.Contains("jump", anim.triggers);
        Assert.False(lion.arrowObj.activeSelf || lion.btnJump.activeSelf);
        lion.animArr.transform.eulerAngles = new Vector3(0, 0, 90);
        lion.Jump();
        Assert.Contains("jumpf", anim.triggers);

        var hoop = lion.rotScript;
        hoop.transform.localPosition = new Vector3(3, 0, 0);
        // With dest 3 and speedRot 36, rotation has stopped within 2.6 s at an angle of 270.
        hoop.dest = 3; hoop.speedRot = 36; hoop.speedJump = 100;
        hoop.Rotate();
        Engine.Run(2.6f);
        Assert.False(hoop.isRotate);
        Assert.Equal(270f, hoop.angle);
        // With the hoop turned 90 degrees about y, a jump at speed 100 carries it from x 3 to x -3
        // within 0.2 s.
        hoop.transform.localRotation = Quaternion.Euler(0, 90, 0);
        hoop.Jump();
        Engine.Run(0.2f);
        Assert.Equal(-3f, hoop.transform.localPosition.x, 3);
        See(false);
        // Losing the page switches the arena objects off, unparents the animator and resets the
        // hoop angle to 90, while dest stays 3.
        Assert.True(!getter.arenaObjectsToOff.activeSelf && getter.arenaAnimator.transform.parent == null && hoop.angle == 90 && hoop.dest == 3);
    }

    [Fact]
    public void ClownJugglesAndCrushesOnItsButtons()
    {
        // A Tent object is placed under the shared arena animator before the clown page is built.
        new GameObject("Tent").transform.SetParent(PageScene.Shared().arenaAnimator.transform);
        var clown = PageScene.Build<ClownSceneController>(c => { c.animatorArena = null; c.mainThemeSource = null; c.wowClip = Clip("wow"); });
        Engine.Step();
        See(true);
        Assert.True(clown.arenaObjects.activeSelf && clown.heroAnimator.enabled && ThemePlays);
        Assert.False(clown.jugglingButton.activeSelf || clown.crushButton.activeSelf);
        // The animation events run in the order the clown's animation fires them: juggling button,
        // juggle, end of juggling, crush button, crush, particles, then the wow sound.
        CallEvent(clown, "ActiveJugglingButton");
        clown.MakeJuggling();
        Assert.True(clown.heroAnimator.GetBool("StartJuggling") && !clown.jugglingButton.activeSelf);
        CallEvent(clown, "MakeJugglingComplete");
        CallEvent(clown, "ActivateCrushButton");
        clown.MakeCrush();
        Assert.True(clown.heroAnimator.GetBool("HitHead") && !clown.crushButton.activeSelf && !clown.heroAnimator.GetBool("StartJuggling"));
        CallEvent(clown, "ActivateParticle");
        CallEvent(clown, "PlayWow");
        Assert.True(clown.particleStarEmmiter.activeSelf && clown.effectsSource.clip.name == "wow");
        clown.CloseShater();
        Assert.Contains("Close", clown.animatorArena.triggers);
        See(false);
        // Losing the page turns off the arena objects, the clown animator, the theme and the
        // effect sound.
        Assert.False(clown.arenaObjects.activeSelf || clown.heroAnimator.enabled || ThemePlays || clown.effectsSource.isPlaying);
    }

    [Fact]
    public void GreenHillsBunnySteersJumpsAndMakesThingsReact()
    {
        var ground = Scenes.Add<BoxCollider>("Ground");
        // The ground box's top face lies at y 0, where the bunny starts.
        ground.size = new Vector3(100, 1, 100);
        ground.transform.position = new Vector3(0, -0.5f, 0);
        var bunny = PageScene.Build<GreenHillsUserControl>(c => c.speed = 1f);
        var body = bunny.GetComponent<Rigidbody>();
        Engine.Step();
        Assert.Equal(RigidbodyConstraints.FreezeRotation, body.constraints);
        CrossPlatformInputManager.SetAxis("Vertical", 1f);
        CrossPlatformInputManager.SetAxis("Horizontal", 1f);
        Engine.Step();
        // Worked numbers: at speed 1, one step of 1/30 s moves the bunny 1/30 forward, turns it
        // 3.5 degrees, and sets Forward to about 0.7071, which is one over the square root of two
        // for the diagonal input.
        Assert.Equal(1f / 30f, bunny.objectToMoveTransform.localPosition.z, 4);
        Assert.Equal(3.5f, bunny.objectToMoveTransform.localEulerAngles.y, 2);
        Assert.Equal(0.7071f, bunny.rabbit_Animator.GetFloat("Forward"), 3);
        CrossPlatformInputManager.SetAxis("Vertical", 0f);
        CrossPlatformInputManager.SetAxis("Horizontal", 0f);
        CrossPlatformInputManager.PressButton("Jump");
        Engine.Step();
        // The jump shows only after the second step, with an upward velocity of 12.
        Engine.Step();
        Assert.Equal(12f, body.velocity.y);
        // In the air gravity pulls harder; in water there is no jump.
        bunny.transform.position = new Vector3(0, 5, 0);
        Engine.Step();
        Assert.True(body.velocity.y < 12f);
        bunny.transform.position = Vector3.zero;
        body.velocity = Vector3.zero;
        // Ground tagged Water blocks the jump, so the velocity stays zero.
        ground.tag = "Water";
        CrossPlatformInputManager.PressButton("Jump");
        Engine.Run(0.1f);
        Assert.Equal(Vector3.zero, body.velocity);

        // The flower is built inactive so its children exist before its reaction script starts.
        var flower = Scenes.Obj("Flower", null, false);
        var reaction = flower.AddComponent<GreenHillsReactionScript>();
        Scenes.Add<Animator>("Petals", flower.transform);
        var sparks = Scenes.Add<ParticleSystem>("Sparks", flower.transform);
        flower.SetActive(true);
        Engine.Step();
        bunny.tag = "Player";
        bunny.gameObject.AddComponent<CapsuleCollider>();
        // Contact from the Player-tagged bunny puts the petals in the react state and emits 10
        // sparks.
        Engine.Contact(bunny.gameObject, flower);
        Assert.True(flower.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("react"));
        Assert.Equal(10, sparks.particleCount);
    }

    [Fact]
    public void GreenHillsMeshesAreCombinedByMaterial()
    {
        var hills = Scenes.Obj("Hills", null, false);
        var raw = Scenes.Obj("raw", hills.transform);
        var grass = new Material(Shader.Find("Grass"));
        // Each part is one triangle of three vertices sharing the grass material, and the second
        // part sits 10 units along x.
        for (int i = 0; i < 2; i++)
        {
            var part = Scenes.Obj("grass" + i, raw.transform);
            part.transform.position = new Vector3(i * 10, 0, 0);
            part.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
            part.AddComponent<MeshRenderer>().sharedMaterial = grass;
        }
        var group = Scenes.Obj("GrassGroup", hills.transform, false);
        group.AddComponent<MeshFilter>();
        group.AddComponent<MeshRenderer>().sharedMaterial = grass;
        hills.AddComponent<GreenHillsMeshCombiner>().groups = new System.Collections.Generic.List<Transform> { group.transform };
        hills.SetActive(true);
        Engine.Step();
        Assert.Empty(Debug.Errors);
        var mesh = group.GetComponent<MeshFilter>().mesh;
        // The two triangles combine into 6 vertices in world space, so vertex 4 is the second
        // part's right corner: 10 + 1 = 11.
        Assert.Equal(6, mesh.vertexCount);
        Assert.Equal(new Vector3(11, 0, 0), mesh.vertices[4]);
        // A downward ray over the second triangle hits a MeshCollider, so the combined group also
        // gets a collider.
        Assert.True(Physics.Raycast(new Vector3(10.2f, 5, 0), Vector3.down, out var ground, 10f) && group.activeSelf);
        Assert.True(ground.collider is MeshCollider && ground.distance == 4f);
        // The source parts are deactivated once their meshes are combined.
        Assert.False(raw.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void MagicianAppearsFromSmokeThenFocuses()
    {
        var getter = PageScene.Shared();
        var magic = PageScene.Build<MagicController>(m => { m.particleSmoke.AddComponent<ParticleSystem>(); m.mainThemeSource = null; m.animatorArena = null; });
        Engine.Step();
        See(true);
        // Smoke plays first; the magician, its shadow and the first trigger come after about a
        // second.
        Assert.True(magic.particleSmoke.GetComponent<ParticleSystem>().isPlaying && !magic.objMagic.activeSelf);
        Engine.Run(1.1f);
        Assert.True(magic.objMagic.activeSelf && magic.shadowProector.activeSelf && magic.anim.triggers.Contains("first"));
        magic.Focus2();
        Assert.Contains("focus2", magic.anim.triggers);
        // Entering the focus_2 state uses up the focus2 trigger.
        magic.anim.Play("focus_2");
        Engine.Step();
        Assert.DoesNotContain("focus2", magic.anim.triggers);
        See(false);
        Assert.False(magic.objMagic.activeSelf || getter.arenaObjectsToOff.activeSelf || magic.anim.enabled);
        See(true);
        // Seeing the page again shows the magician in idle rather than replaying the smoke.
        Assert.True(magic.objMagic.activeSelf && magic.anim.triggers.Contains("idle"));
    }

    [Fact]
    public void MonkeyClimbsForBananasAndResumesThem()
    {
        var getter = PageScene.Shared();
        var monkey = PageScene.Build<MonkeyController>();
        Engine.Step();
        See(true);
        // Finding the monkey page moves the shared arena objects under the monkey.
        Assert.Equal(monkey.transform, getter.arenaObjectsToOff.transform.parent);
        monkey.StartGame();
        Assert.True(monkey.objWood.activeSelf && monkey.btnGo.activeSelf && monkey.btnCancel.activeSelf && !monkey.btnStart.activeSelf);
        monkey.Go();
        Assert.True(monkey.anim.triggers.Contains("go") && !monkey.btnCancel.activeSelf);
        CallEvent(monkey, "Banan1On");
        CallEvent(monkey, "GoEat");
        Assert.True(monkey.objBanan1.activeSelf && monkey.animBanan.triggers.Contains("eat"));
        // The banana animation is lost 0.5 s into eat and seen again after 2 s. It is still in eat
        // at a normalized time of 0.5 to 0.6, so it held its place while the page was lost.
        monkey.animBanan.Play("eat");
        Engine.Run(0.5f);
        See(false);
        Assert.False(getter.arenaObjectsToOff.activeSelf || monkey.anim.enabled);
        Engine.Run(2f);
        See(true);
        Assert.True(monkey.animBanan.GetCurrentAnimatorStateInfo(0).IsName("eat"));
        Assert.InRange(monkey.animBanan.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.5f, 0.6f);
        monkey.StopGame();
        // StopGame shows the start button again, hides the wood and resets the monkey's scale to
        // 2.
        Assert.True(monkey.btnStart.activeSelf && !monkey.objWood.activeSelf && monkey.obj.transform.localScale == new Vector3(2, 2, 2));
    }

    [Fact]
    public void KremlinClockShowsTheTimeAndTheParadePasses()
    {
        var kremlin = PageScene.Build<KremlinController>(k => { k.speed = 10f; k.startPos = 5f; k.endPos = -5f; });
        Engine.Step();
        See(true);
        var now = DateTime.Now;
        // Worked example at 15:20: hour is 3, the minute hand is at 20 × 6 + 90 = 210 degrees, and
        // the hour hand is at (3 × 60 + 20) / 2 + 90 = 190 degrees.
        float hour = now.Hour > 12 ? now.Hour - 12 : now.Hour;
        Assert.Equal(Quaternion.Euler(0, 0, now.Minute * 6 + 90), kremlin.minArrow.localRotation);
        Assert.Equal(Quaternion.Euler(0, 0, (hour * 60 + now.Minute) / 2 + 90), kremlin.hourArrow.localRotation);
        Assert.True(kremlin.audioBack.isPlaying || kremlin.audioBack.clip == null);
        kremlin.ShowMustGoOn();
        Assert.True(kremlin.migObj.activeSelf && kremlin.particleArray.All(p => p.isPlaying));
        // The parade starts at startPos 5.
        Assert.Equal(5f, kremlin.objToMove.transform.localPosition.z);
        // At speed 10 toward endPos -5, the parade is over within 1.2 s, and its plane and
        // particles are off.
        Engine.Run(1.2f);
        Assert.False(kremlin.migObj.activeSelf || kremlin.particleArray.Any(p => p.isPlaying));
        See(false);
        Assert.False(kremlin.audioBack.isPlaying);
    }
}

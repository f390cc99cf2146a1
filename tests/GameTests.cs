/*
 * Five facts each build one game page controller with PageScene.Build and set up its fields in the
 * callback. They then drive it through its public methods, advance time with Engine.Step and
 * Engine.Run, and assert on button visibility, animator triggers, positions and text. Most facts
 * follow the same order: build, one Step, See(true), the start call, play, then a stop call or
 * See(false) whose resulting state is checked. The bowling fact never calls See and ends with
 * GameExit instead.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J28 to J32: the game pages.</summary>
public class GameTests : EngineTest
{
    [Fact]
    public void HorseRunsAndJumpsUntilThePageIsLost()
    {
        // Scrolling is applied to animatedObj here so that the later Scrolls(horse.animatedObj)
        // checks can report whether it is moving.
        var horse = PageScene.Build<HorseController>(h => { Scrolling(h.animatedObj); h.mainThemeSource = null; });
        Engine.Step();
        See(true);
        Assert.True(ThemePlays);
        horse.GameStart();
        Assert.True(horse.btnStop.activeSelf && horse.btnJump.activeSelf && !horse.btnStart.activeSelf);
        // The run trigger and scrolling are checked only after 2.1 s of engine time, not right
        // after GameStart.
        Engine.Run(2.1f);
        Assert.True(Scrolls(horse.animatedObj) && horse.anim.triggers.Contains("run"));
        // The hurdle's local position is sampled and compared 0.5 s later, which shows that it
        // moves on its own while the game runs.
        var hurdle = horse.objJump.transform.localPosition;
        Engine.Run(0.5f);
        Assert.NotEqual(hurdle, horse.objJump.transform.localPosition);
        horse.Jump();
        Assert.Contains("jump", horse.anim.triggers);
        // Triggers are cleared so that only new ones are seen: after Touch with "jump", a further
        // Jump call must add no jump trigger.
        horse.anim.triggers.Clear();
        Touch(horse, "jump");
        horse.Jump();
        Assert.DoesNotContain("jump", horse.anim.triggers);
        // See(false) must stop the theme, hide btnStop, stop scrolling, show btnStart, fire idle
        // and put the hurdle back at local x 16.
        See(false);
        Assert.False(ThemePlays || horse.btnStop.activeSelf || Scrolls(horse.animatedObj));
        Assert.True(horse.btnStart.activeSelf && horse.anim.triggers.Contains("idle"));
        Assert.Equal(16f, horse.objJump.transform.localPosition.x);
    }

    [Fact]
    public void BowlingScoresKnockedPinsAndTheComputerTakesItsTurn()
    {
        var game = PageScene.Build<StegosavrController>(g =>
        {
            g.arrowScript = g.arrowObj.gameObject.AddComponent<Arrow>();
            g.arrowScript.rotateSpeed = 50f;
            g.ball.gameObject.AddComponent<AudioSource>();
            g.ball.gameObject.AddComponent<BallAudio>();
            g.force = 100f;
            // Each of the first two pins gets a name, a Rigidbody and a pointHigh marker one unit
            // straight above it; later, pin 0 is moved half a unit away from that spot.
            for (int i = 0; i < 2; i++) { g.arrayOfWood[i].name = "wood" + i; g.arrayOfWood[i].gameObject.AddComponent<Rigidbody>(); g.pointHigh[i].transform.position = g.arrayOfWood[i].position + Vector3.up; }
        });
        Engine.Step();
        game.GameOne();
        Engine.Step();
        Assert.True(game.scoreTable.activeSelf && game.ArrowObj.activeSelf && game.btnKick.activeSelf && !game.btnOne.activeSelf);
        // The first-round info text must match exactly, including the newline between the round
        // and the hit prompt.
        Assert.Equal("1/3 Round\nHit 1 player", game.gameInfo.text);
        Engine.Run(0.5f);
        // After 0.5 s the arrow's z rotation is no longer 0, so the arrow swings while it waits
        // for the kick.
        Assert.NotEqual(0f, game.arrowObj.eulerAngles.z);
        game.GoKick();
        Assert.True(!game.btnKick.activeSelf && game.anim.triggers.Contains("strike"));
        // GoKick only hides the button and fires strike; the ball gets velocity, and the arrow is
        // hidden, only once the Kick event runs.
        CallEvent(game, "Kick");
        Assert.True(game.ball.velocity.magnitude > 0 && !game.ArrowObj.activeSelf);
        Engine.Contact(game.ball.gameObject, game.arrayOfWood[0].gameObject, false);
        Assert.True(game.ball.GetComponent<BallAudio>().isFirstTouch);
        // The host moves the bodies: one pin falls, the ball stops.
        game.arrayOfWood[0].position += new Vector3(0.5f, 0, 0);
        game.ball.velocity = Vector3.zero;
        game.anim.triggers.Clear();
        Engine.Step();
        // One Step after pin 0 has moved and the ball has stopped, player 1 scores "1" for that
        // one pin.
        Assert.Equal("1", game.player1Score.text);
        // The following Step is the computer's turn, which fires strike again on the cleared
        // trigger list.
        Engine.Step();
        Assert.Contains("strike", game.anim.triggers);
        // GameExit shows btnOne again, hides the score table and disables the info text.
        game.GameExit();
        Assert.True(game.btnOne.activeSelf && !game.scoreTable.activeSelf && !game.gameInfo.enabled);
    }

    [Fact]
    public void RunnerChangesLanesAndIsHitByTheRock()
    {
        // speedSide 50 and speedRotate 500 let each lane change finish inside the 0.5 s waits
        // below; an AudioSource is added for the hit sound.
        var runner = PageScene.Build<TriceratopsController>(r => { Scrolling(r.animatedObj); r.speedSide = 50f; r.speedRotate = 500f; }, typeof(AudioSource));
        Engine.Step();
        See(true);
        runner.StartGame();
        Assert.True(runner.btnLeft.activeSelf && runner.btnRight.activeSelf && !runner.btnStart.activeSelf && Scrolls(runner.animatedObj));
        // Facing +x, as in the scene: each lane change moves on the lanes' axis only.
        runner.obj.transform.localPosition = Vector3.zero;
        runner.obj.transform.localEulerAngles = new Vector3(0, 90, 0);
        // Trace: Left from the middle reaches local z 7, and the collider centre follows to 7;
        // Right twice then goes 7 → 0 → -7, so the lanes are 7 apart.
        runner.PressButtonLeft();
        Engine.Run(0.5f);
        Assert.Equal(new Vector3(0, 0, 7), runner.obj.transform.localPosition);
        Assert.Equal(7f, runner.colObj.center.z);
        runner.PressButtonRight();
        Engine.Run(0.5f);
        runner.PressButtonRight();
        Engine.Run(0.5f);
        Assert.Equal(new Vector3(0, 0, -7), runner.obj.transform.localPosition);
        Engine.Run(0.2f);
        // objJump becomes active 0.2 s after the runner reaches the far lane.
        Assert.True(runner.objJump.activeSelf);
        // Touch with "Push" fires hit on the runner and boom on animRock and stops scrolling; 2.1
        // s later scrolling resumes.
        Touch(runner, "Push");
        Assert.True(runner.anim.triggers.Contains("hit") && runner.animRock.triggers.Contains("boom") && !Scrolls(runner.animatedObj));
        Engine.Run(2.1f);
        Assert.True(Scrolls(runner.animatedObj));
        // PlayHitSound must leave hitClip as the last one-shot recorded on the runner's
        // AudioSource.
        CallEvent(runner, "PlayHitSound");
        Assert.Same(runner.hitClip, runner.GetComponent<AudioSource>().OneShots.Last());
        // StopGame shows btnStart, hides objJump and returns obj to local zero.
        runner.StopGame();
        Assert.True(runner.btnStart.activeSelf && !runner.objJump.activeSelf && runner.obj.transform.localPosition == Vector3.zero);
    }

    [Fact]
    public void HockeyPlayerWalksToTheTappedPuckAndShoots()
    {
        var getter = PageScene.Shared();
        // The shared ARCamera is moved to z -10 before the tap at screen centre below.
        getter.ARCamera.transform.position = new Vector3(0, 0, -10);
        var hockey = PageScene.Build<HockeyController>(h =>
        {
            h.ball.name = "ball";
            h.ball.AddComponent<SphereCollider>();
            h.ball.AddComponent<Rigidbody>();
            // _speed 20 lets the walk to the puck end within the 0.5 s run that follows the tap.
            h._speed = 20f;
            h.audioSource.playOnAwake = false;
        });
        Engine.Step();
        See(true);
        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        // The tap sets walk at once; after 0.5 s the player holds the puck on boneHand, btnShot is
        // shown and btnGo is hidden.
        hockey.gesture.Tap();
        Assert.True(hockey.anim.GetBool("walk"));
        Engine.Run(0.5f);
        Assert.True(hockey.isBallHand && hockey.btnShot.activeSelf && !hockey.btnGo.activeSelf);
        Assert.Equal(hockey.boneHand, hockey.ball.transform.parent);
        // KickBall clears isBallHand and fires kick, but the puck leaves the hand only on
        // ForceToBall, which reparents it to the controller and, after a Step, gives it velocity.
        hockey.KickBall();
        Assert.True(!hockey.isBallHand && hockey.anim.triggers.Contains("kick"));
        CallEvent(hockey, "ForceToBall");
        Assert.Equal(hockey.transform, hockey.ball.transform.parent);
        Engine.Step();
        Assert.True(hockey.ball.GetComponent<Rigidbody>().velocity.magnitude > 0);
        // A TriggerGoal linked to the controller through bearScript reacts to the puck's contact;
        // one Step later audioArray[0] is the source's clip.
        var goal = Scenes.Add<TriggerGoal>("Goal");
        goal.bearScript = hockey;
        Engine.Contact(goal.gameObject, hockey.ball);
        Engine.Step();
        Assert.Same(hockey.audioArray[0], hockey.audioSource.clip);
        // After 2.1 s isGoal is false again and the puck is back at local (-7, 0, 0).
        Engine.Run(2.1f);
        Assert.False(hockey.isGoal);
        Assert.Equal(new Vector3(-7, 0, 0), hockey.ball.transform.localPosition);
        See(false);
        Assert.False(hockey.anim.enabled || hockey.audioBack.isPlaying);
    }

    [Fact]
    public void KangarooJumpsOnlyForTheRightColour()
    {
        var kangaroo = PageScene.Build<KangarooController>(k =>
        {
            Scrolling(k.animatedObj);
            // btnColor holds three children named after the colours, and the colour checks below
            // match buttons by these names.
            k.btnColor = new[] { "ButtonRed", "ButtonBlue", "ButtonGreen" }.Select(n => Scenes.Obj(n, k.transform)).ToArray();
        });
        Engine.Step();
        See(true);
        kangaroo.StartGame();
        Assert.True(kangaroo.btnStop.activeSelf && !kangaroo.btnStart.activeSelf && !kangaroo.shadowObj.activeSelf);
        // After 1.1 s all colour buttons are shown and rotate has fired.
        Engine.Run(1.1f);
        Assert.True(kangaroo.btnColor.All(b => b.activeSelf) && kangaroo.anim.triggers.Contains("rotate"));
        // The block rolls from the start towards the end (its local z along the page's -x), and back from a Stop.
        kangaroo.objJump.transform.localEulerAngles = new Vector3(0, 90, 0);
        Engine.Run(0.5f);
        // x is sampled after 0.5 s of rolling and must be below startPos; after Touch with "Stop",
        // one Step moves the block back to a larger x.
        float x = kangaroo.objJump.transform.localPosition.x;
        Assert.True(x < kangaroo.startPos);
        Touch(kangaroo, "Stop");
        Engine.Step();
        Assert.True(kangaroo.objJump.transform.localPosition.x > x);
        Engine.Run(1.2f);
        var colour = kangaroo.meshMat.material.color;
        // Red maps to ButtonRed and blue to ButtonBlue, and any other colour to ButtonGreen; wrong
        // is ButtonBlue when right is ButtonRed and ButtonRed otherwise, so the two always differ.
        var right = colour == Color.red ? "ButtonRed" : colour == Color.blue ? "ButtonBlue" : "ButtonGreen";
        var wrong = right == "ButtonRed" ? "ButtonBlue" : "ButtonRed";
        // PressButton takes a Button component, so one is added to the chosen child; a wrong press
        // hides every colour button, and the next Barier touch gives no jump.
        kangaroo.PressButton(kangaroo.btnColor.First(b => b.name == wrong).AddComponent<Button>());
        Assert.DoesNotContain(kangaroo.btnColor, b => b.activeSelf);
        Touch(kangaroo, "Barier");
        Assert.DoesNotContain("jump", kangaroo.anim.triggers);
        // After the right press, the Barier touch fires jump.
        kangaroo.PressButton(kangaroo.btnColor.First(b => b.name == right).AddComponent<Button>());
        Touch(kangaroo, "Barier");
        Assert.Contains("jump", kangaroo.anim.triggers);
        // StopGame shows btnStart and the shadow again and hides the rolling block.
        kangaroo.StopGame();
        Assert.True(kangaroo.btnStart.activeSelf && kangaroo.shadowObj.activeSelf && !kangaroo.objJump.activeSelf);
    }
}

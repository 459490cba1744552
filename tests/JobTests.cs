/*
 * Drives the built level through Host.Frame at 1/30 s a frame and checks what the scripts did, so
 * a frame count stands for time: 30 frames make one second. The constructor clears two Edge
 * statics, captures the console and builds the level, and Dispose unloads it so the next test
 * builds on an empty host. Results are read from positions, animator triggers, Gruv's key, private
 * AudioManager state got by reflection, and the 'play <name>' lines that the stub AudioSource
 * writes on each Play.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

// Each test plays the example's level; the scripts keep static state, so the tests run one at a time
// (one class) and each unloads its level.
public class JobTests : IDisposable {
    /// <summary>
    /// Counts OnTrigger calls, so the theory can see how often the intro trigger's events fire.
    /// </summary>
    private class CountingReceiver : EventReceiver {
        public int count;

        protected override void OnTrigger() {
            count++;
        }
    }

    /// <summary>
    /// Holds everything written to Console from the constructor on; Played and the error test
    /// search it.
    /// </summary>
    private readonly StringWriter output = new StringWriter();
    private readonly Level level;
    private Animator animator => level.gruv.GetComponent<ModelHolder>().animator;
    private Vector3 gruvAt => level.gruv.transform.position;

    /// <summary>
    /// The statics are reset and the console redirected before Build, so the new level reads the
    /// reset values and any line printed while building is captured.
    /// </summary>
    public JobTests() {
        // Edge keeps these in statics that no unload clears: each level starts as a new game does
        foreach (string flag in new[] { "ignoreInside", "canDisableIgnore" }) {
            typeof(Edge).GetField(flag, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        }
        Console.SetOut(output);
        level = Level.Build();
    }

    public void Dispose() {
        // Host.Unload clears objects, behaviours, contacts, held keys and quit, but not Time, so
        // Time.time keeps counting across tests and the tests rely only on relative frame counts.
        Host.Unload();
    }

    /// <summary>
    /// The same keys are held on every frame, so a key is pressed only on the run's first frame,
    /// and only if the frame before did not hold it.
    /// </summary>
    private void Run(int frames, params KeyCode[] keys) {
        for (int i = 0; i < frames; i++) {
            Host.Frame(1 / 30f, keys);
        }
    }

    /// <summary>
    /// 40 idle frames let the intro end, one D frame wakes Gruv, and 62 more let the wake-up
    /// finish; the intro test shows him still after 59 frames and moving within 64.
    /// </summary>
    private void WakeUp() {
        Run(40);
        Run(1, KeyCode.D);
        Run(62);
    }

    private int Played(string sound) => Regex.Matches(output.ToString(), "play " + sound).Count;

    private static void Near(Vector3 expected, Vector3 actual) {
        Assert.True((expected - actual).magnitude < 0.02f, $"expected {expected}, was {actual}");
    }

    [Fact]
    public void Inputs_ReadTheKeys_AndAButtonPressesOnlyOnItsFirstFrame() {
        // UpArrow and W together still give a vertical output of 1, not 2.
        Run(1, KeyCode.UpArrow, KeyCode.W, KeyCode.A, KeyCode.Space, KeyCode.Escape, KeyCode.Keypad4, KeyCode.Alpha6);
        Assert.Equal(1, Inputs.vertical.output);
        Assert.Equal(-1, Inputs.horizontal.output);
        Assert.True(Inputs.use.press && Inputs.quitButton.press && Inputs.rotationLeft.press && Inputs.rotation5.press);
        // Space was held the frame before too, so it holds without pressing.
        Run(1, KeyCode.Space);
        Assert.True(Inputs.use.hold);
        Assert.False(Inputs.use.press);
    }

    [Fact]
    public void Intro_EndsAfterThePowerPause_ThenAKeyWakesGruv() {
        // Keys held during the first 40 frames do not wake Gruv; on frame 41, D is a fresh press
        // because frames 21 to 40 held nothing.
        Run(20, KeyCode.D);
        Run(20);
        Near(new Vector3(0, 7, 0), gruvAt);
        Assert.Empty(animator.triggers);
        Run(1, KeyCode.D);
        Assert.Equal(new[] { "WakeUp" }, animator.triggers);
        Assert.Equal(1, Played("WakeUp"));
        Run(58, KeyCode.D);
        Near(new Vector3(0, 7, 0), gruvAt);
        Run(5, KeyCode.D);
        Assert.True(gruvAt.x > 0);
    }

    [Fact]
    public void Walking_FollowsTheCameraYaw_AndStopsWithoutKeys() {
        // With the camera at yaw 90, W walks along +x; the pitch of 30 adds no height or z.
        level.cameraScript.transform.rotation = Quaternion.Euler(new Vector3(30, 90, 0));
        WakeUp();
        Run(30, KeyCode.W);
        Assert.True(gruvAt.x > 1 && Math.Abs(gruvAt.z) < 0.01f, gruvAt.ToString());
        // Gruv's local +z is expected along -x, opposite the walk.
        Assert.True((level.gruv.transform.rotation * new Vector3(0, 0, 1)).x < -0.9f);
        Assert.True(animator.GetFloat("Speed") > 0.5f && level.gruv.footsteps.volume > 0.5f);
        Vector3 stopped = gruvAt;
        Run(20);
        Near(stopped, gruvAt);
        Assert.Equal(0, level.gruv.footsteps.volume);
        Assert.True(animator.GetFloat("Speed") < 0.1f);
    }

    [Fact]
    public void CrossingAnUnlockedEdge_TurnsTheCube_AndGruvComesOutOnTheNewTop() {
        WakeUp();
        level.edge.Unlock();
        // 50 frames of W carry Gruv over the unlocked edge; 60 more let the cube settle at 270
        // about x.
        Run(50, KeyCode.W);
        Assert.Equal(1, Played("RotateWorld"));
        Run(60);
        Near(new Vector3(270, 0, 0), level.cube.transform.rotation.eulerAngles);
        Near(new Vector3(0, 7, -6), gruvAt);
        Assert.Null(level.gruv.transform.parent);
        Assert.True(level.wall.transform.localPosition.y > 0);
        // The edge that he arrives by fires only once he has left it
        Run(15);
        Assert.Equal(1, Played("RotateWorld"));
        Run(15, KeyCode.W);
        // Walking back across the edge turns the cube a second time.
        Run(30, KeyCode.S);
        Assert.Equal(2, Played("RotateWorld"));
    }

    [Fact]
    public void AnEdge_DoesNotTurn_WhenLockedOrOfAnotherSide() {
        WakeUp();
        Run(50, KeyCode.W);
        // Gruv already stands on the edge here, so unlocking alone does not fire while the side is
        // not the edge's; setting the side back to up fires it on the next frame without a new
        // entry.
        level.edge.Unlock();
        level.cube.SetSide(Sides.back);
        Run(10);
        Assert.Equal(0, Played("RotateWorld"));
        level.cube.SetSide(Sides.up);
        Run(1);
        Assert.Equal(1, Played("RotateWorld"));
    }

    [Fact]
    public void DebugKeys_TurnTheCubeAQuarter_NotWhileItTurns() {
        // The second press lands while the cube still turns, so only one quarter turn, 90 about x,
        // happens.
        Run(1, KeyCode.Keypad4);
        Run(1);
        Run(1, KeyCode.Keypad4);
        Run(20);
        Assert.Equal(1, Played("RotateWorld"));
        Near(new Vector3(90, 0, 0), level.cube.transform.rotation.eulerAngles);
    }

    [Fact]
    public void AKey_RidesWithGruv_AndOpensTheLockOfItsColour() {
        WakeUp();
        // 30 frames of D reach the key and 60 of A bring it back to the lock.
        Run(30, KeyCode.D);
        Assert.Same(level.key, level.gruv.key);
        Assert.Same(level.gruv.keyNode, level.key.transform.parent);
        Run(60, KeyCode.A);
        Assert.Null(level.gruv.key);
        Assert.False(level.key.gameObject.activeSelf);
        Assert.Equal(1, Played("Unlock"));
        Assert.False(level.edge.locked);
    }

    [Fact]
    public void ALock_DoesNothing_WithoutAKeyOrWithAnotherColour() {
        // Blue is not the lock's colour; walking to the lock first shows that no key does nothing
        // either.
        level.key.color = Colors.blue;
        WakeUp();
        Run(30, KeyCode.A);
        Run(60, KeyCode.D);
        Assert.Same(level.key, level.gruv.key);
        Run(60, KeyCode.A);
        Assert.Same(level.key, level.gruv.key);
        Assert.True(level.edge.locked);
        Assert.Equal(0, Played("Unlock"));
    }

    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 2)]
    public void AnEventTrigger_FiresAfterThePowerPause_OnceWhenTriggerOnce(bool triggerOnce, int fired) {
        // The trigger's events are replaced with the counter, so the count is the trigger's
        // firings.
        CountingReceiver counter = level.introTrigger.gameObject.AddComponent<CountingReceiver>();
        Level.Set(level.introTrigger, ("events", Level.Events(counter)), ("triggerOnce", triggerOnce));
        // After 20 frames the pause has not ended; after 40 it has fired once.
        Run(20);
        Assert.Equal(0, counter.count);
        Run(20);
        Assert.Equal(1, counter.count);
        // One frame outside the box removes the contact, so moving back counts as a new entry.
        level.gruv.transform.position = new Vector3(5, 7, -3);
        Run(1);
        level.gruv.transform.position = new Vector3(0, 7, 0);
        Run(40);
        Assert.Equal(fired, counter.count);
    }

    [Fact]
    public void MoveWalls_MoveWhereTheCurrentSidePutsThem() {
        // SetSide moves the wall at once, without a frame; up and left give z 6, front gives z 8.
        Run(1);
        Near(new Vector3(3, 0, 6), level.wall.transform.position);
        level.cube.SetSide(Sides.front);
        Near(new Vector3(3, 0, 8), level.wall.transform.position);
        level.cube.SetSide(Sides.left);
        Near(new Vector3(3, 0, 6), level.wall.transform.position);
    }

    private List<AudioManager.AudioPair> Playing() {
        // Reads the live private list; a renamed field makes GetField return null and the cast
        // line throw.
        FieldInfo field = typeof(AudioManager).GetField("playingSounds", BindingFlags.Instance | BindingFlags.NonPublic);
        return (List<AudioManager.AudioPair>)field.GetValue(level.audioManager);
    }

    [Fact]
    public void PlaySound_PlaysOnAPooledSource_FadesAndStopsAtItsLength() {
        // One frame first so Start has run on the level's behaviours.
        Run(1);
        AudioManager.PlaySound("Unlock", 1, 2);
        AudioSource source = Playing()[0].source;
        Assert.True(source.isPlaying);
        Assert.Equal(2, source.pitch);
        Playing()[0].sound.volume = 0.5f;
        // 22 frames into the fade from 0.5 leave the volume between 0.1 and 0.4; 10 more end the
        // clip and clear the list.
        Run(22);
        // The fade starts from the sound's own volume
        Assert.InRange(source.volume, 0.1f, 0.4f);
        Run(10);
        Assert.False(source.isPlaying);
        Assert.Empty(Playing());
        AudioManager.PlaySound("WakeUp");
        // The freed source is reused for the next sound, with its pitch set back to 1.
        Assert.Same(source, Playing()[0].source);
        Assert.Equal(1, source.pitch);
        Assert.Equal(1, Played("WakeUp"));
    }

    [Fact]
    public void PlaySound_OfAnUnknownName_LogsItsErrorAndPlaysNothing() {
        Run(1);
        AudioManager.PlaySound("Nothing");
        Assert.Contains("Failed to find sound Nothing", output.ToString());
        Assert.Empty(Playing());
    }

    [Fact]
    public void TheCamera_GivesItsYawOnly_AndRestsAfterAShake() {
        CameraScript camera = level.cameraScript;
        camera.transform.rotation = Quaternion.Euler(new Vector3(30, 90, 10));
        // A non-zero minimum makes the first shake frame move the camera more than 1.5 along x.
        camera.shakeMin = Vector3.one;
        Run(1);
        Near(new Vector3(0, 90, 0), camera.direction.rotation.eulerAngles);
        camera.ShakeCamera(new ShakeValue { curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0)), time = 0.5f, amount = 2 });
        Run(1);
        Assert.True(camera.transform.position.x > 1.5f);
        // 20 frames pass the 0.5 s curve, and the camera is back at its rest position.
        Run(20);
        Near(new Vector3(0, 10, -20), camera.transform.position);
    }

    [Fact]
    public void Convert_MapsAPointOnOneSideToTheSamePlaceOnAnother() {
        // A point at (2, 7, 3) on the up side maps to (2, -3, 7) on the front side.
        Near(new Vector3(2, -3, 7), CubeMap.Convert(new Vector3(2, 7, 3), Sides.up, Sides.front));
    }

    [Fact]
    public void AJumpTurn_BlendsUpThenDown_AndEdgesWakeAgain() {
        WakeUp();
        level.gruv.SetRotatingToPos(new Vector3(0, 7, 4));
        level.gruv.SetRotating();
        Assert.Equal("Jump", animator.triggers[^1]);
        // 15 frames, 0.5 s, end the blend up 4 above the start; 17 more bring Gruv down onto the
        // target.
        Run(15);
        Near(new Vector3(0, 11, 4), gruvAt);
        // Each half takes the blend's duration, 0.5 s
        Run(17);
        Near(new Vector3(0, 7, 4), gruvAt);
        level.edge.Unlock();
        // A turn after the jump shows that edges fire again.
        Run(20, KeyCode.W);
        Assert.Equal(1, Played("RotateWorld"));
    }

    [Fact]
    public void TheCreditsTrigger_StopsGruv_RollsTheCredits_ThenEscapeQuits() {
        Credits credits = level.credits.GetComponent<Credits>();
        WakeUp();
        level.gruv.transform.position = new Vector3(0, 0, 7);
        Run(1, KeyCode.W);
        Assert.True(level.credits.activeSelf);
        Assert.False(credits.wave1[0].gameObject.activeSelf);
        // 105 frames of W, 3.5 s, leave Gruv where he stood while the fade completes and both
        // waves show.
        Run(105, KeyCode.W);
        Near(new Vector3(0, 0, 7), gruvAt);
        Assert.Equal(1, credits.fadeUp.color.a);
        Assert.True(credits.wave1[0].gameObject.activeSelf && credits.wave2[0].gameObject.activeSelf);
        // Escape does not quit while the credits still roll.
        Run(1, KeyCode.Escape);
        Assert.False(Host.quit);
        Run(150);
        Assert.True(credits.wave1[0].color.r < 0.9f && credits.wave2[0].color.r < 1);
        // After 150 more frames the waves have dimmed and Escape quits through Application.Quit.
        Run(1, KeyCode.Escape);
        Assert.True(Host.quit);
    }
}

/*
 * Checks the timeline commands through SceneTest's Run, which sends command lines and returns the
 * printed text, and through Seek. Snapshot strings are compared to prove that stepping back,
 * seeking back, resetting and restarting rebuild the same state. The state read lives in Handler's
 * currentFrame and playing, the scene's slider and the named panels. The tests expect to begin at
 * frame 0, and the first builds its own Program around a StringWriter.
 */
using UnityEngine;
using Xunit;

/// <summary> Jobs 1 to 6: start, playback, step, seek, seed and reset, factions. </summary>
public class TimelineTests : SceneTest
{
    [Fact]
    public void StartSpawnsFromTheSeedShowsFrameZeroAndCentresOnTheSettler()
    {
        // The program writes its start-up text into this writer, so the first frame's panel text
        // can be read without Run.
        var start = new System.IO.StringWriter();
        new Program(SceneBuilder.Build(), start);

        Assert.Contains("Frame Text: Frame: 0", start.ToString());
        // Carriage returns are stripped so the expected newline matches on any platform's line
        // endings.
        Assert.Contains("Seed Text: Seed:\n    1234", start.ToString().Replace("\r", ""));
        Assert.Contains("Faction Text: All Factions:\n    Settlements: 0", start.ToString().Replace("\r", ""));
        // Seed 1234 must build 40 resource spots, 60 data carriers and one settler, and the camera
        // rig must sit over that settler in x and z to 3 decimal places.
        Assert.Equal(40, Count(ObjectType.ResourceSpot));
        Assert.Equal(60, Count(ObjectType.Data));
        Assert.Equal(1, Count(ObjectType.Settler));
        Vector3 settler = Unit<MoveableObject>("Settler 1").transform.position;
        Vector3 rig = CameraControl.Instance.transform.position;
        Assert.Equal(settler.x, rig.x, 3);
        Assert.Equal(settler.z, rig.z, 3);
    }

    [Fact]
    public void PlayStepsAFrameEveryIntervalAndFasterOrSlowerChangeIt()
    {
        // Play steps a frame at once (0 to 1), and the counts then fix the rate: 10 more frames in
        // the first second, 19 more after faster, 6 more after two slowers.
        Run("play");
        Assert.True(Handler.playing);
        Assert.Equal(1, Handler.currentFrame);
        Run("wait 1");
        Assert.Equal(11, Handler.currentFrame);

        Run("faster", "wait 1");
        Assert.Equal(30, Handler.currentFrame);
        Run("slower", "slower", "wait 1");
        Assert.Equal(36, Handler.currentFrame);

        // A second play pauses, and waiting afterwards advances nothing.
        Run("play");
        int paused = Handler.currentFrame;
        Run("wait 1");
        Assert.False(Handler.playing);
        Assert.Equal(paused, Handler.currentFrame);
    }

    [Fact]
    public void SlowerStopsAtOneFrameASecond()
    {
        // Six slowers must reach the floor: play steps to 1 at once, and three seconds at one
        // frame a second add 3, giving 4.
        Run("slower", "slower", "slower", "slower", "slower", "slower", "play", "wait 3");

        Assert.Equal(4, Handler.currentFrame);
    }

    [Fact]
    public void ForwardAndBackStepOneFrameAndWhilePlayingOnlyPause()
    {
        Run("forward");
        // The snapshot at frame 1 must match the state reached by going to 2 and back, so back
        // rebuilds the earlier frame exactly.
        string atOne = Snapshot();
        Run("forward");
        Assert.Equal(2, Handler.currentFrame);
        Run("back");
        Assert.Equal(1, Handler.currentFrame);
        Assert.Equal(atOne, Snapshot());

        // Play steps from 1 to 2 and forward only pauses there; play then steps to 3 and back only
        // pauses, so neither moves the frame while playing.
        Run("play", "forward");
        Assert.False(Handler.playing);
        Assert.Equal(2, Handler.currentFrame);
        Run("play", "back");
        Assert.False(Handler.playing);
        Assert.Equal(3, Handler.currentFrame);
    }

    [Fact]
    public void SeekRunsLongJumpsInChunksAndSeekingBackReachesTheSameState()
    {
        // The whole jump's printed text must show loading progress in percent, the last Frame Text
        // must end at 1500, and the slider must follow.
        string printed = Seek(1500);

        Assert.Contains("Skipping to: 1500 Loading... 0%", printed);
        Assert.Contains("Skipping to: 1500 Loading... 60%", printed);
        Assert.EndsWith("Frame: 1500", printed.Split("Frame Text: ")[^1].Split('\n')[0].Trim());
        Assert.Equal(1500, scene.slider.value);
        string direct = Snapshot();

        // Going past and seeking back must give the same snapshot as reaching 1500 directly.
        Seek(1600);
        Seek(1500);
        Assert.Equal(direct, Snapshot());
    }

    [Fact]
    public void TheSliderIsNotPulledWhilePressedAndNothingSeeksDuringASkip()
    {
        // While the slider is held, stepping must not move it off 0; on release the frame jumps to
        // the value it was dragged to, 1.
        scene.uiManager.SliderDown();
        Run("forward", "forward");
        Assert.Equal(0, scene.slider.value);
        scene.slider.value = 1;
        scene.uiManager.SliderUp();
        Assert.Equal(1, Handler.currentFrame);

        // A skip to 400 is started, and the seek, reset and forward sent while it is loading must
        // be ignored, so the finished seek still lands on 400.
        Run("seek 400");
        Run("seek 50", "reset", "forward");
        Seek(400);
        Assert.Equal(400, Handler.currentFrame);
    }

    [Fact]
    public void ASeedRestartsWithANewLayoutInvalidSeedsAreIgnoredAndResetRestarts()
    {
        // Resource Spot 1's x marks the layout: a new seed must move it and reset must keep the
        // seeded one.
        Vector3 defaultSpot = Unit<FixedObject>("Resource Spot 1").transform.position;
        Run("forward", "forward");

        string printed = Run("seed 42").Replace("\r", "");
        Assert.Contains("Seed Text: Seed:\n    42", printed);
        Assert.Equal(0, Handler.currentFrame);
        Vector3 seededSpot = Unit<FixedObject>("Resource Spot 1").transform.position;
        Assert.NotEqual(defaultSpot.x, seededSpot.x);

        Run("forward");
        // Non-numeric, zero, negative and missing seeds must print nothing and leave the frame at
        // 1.
        Assert.Equal("", Run("seed abc", "seed 0", "seed -5", "seed"));
        Assert.Equal(1, Handler.currentFrame);

        Run("reset");
        Assert.Equal(0, Handler.currentFrame);
        Assert.Equal(seededSpot.x, Unit<FixedObject>("Resource Spot 1").transform.position.x);
    }

    [Fact]
    public void FactionModeAtRestartGivesFourSettlersAndThePanelPagesThroughThem()
    {
        // The faction setting waits for the next reset, so the running scene keeps its one
        // settler.
        Run("factions on");
        Assert.Equal(1, Count(ObjectType.Settler));

        string printed = Run("reset");
        Assert.Contains("Faction Text: Crimson Union:", printed);
        Assert.Equal(4, Count(ObjectType.Settler));
        for (int settler = 1; settler <= 4; settler++)
        {
            // Settler n must carry faction number n, the panel takes the first faction's colour,
            // and Settler 2's tooltip names the second faction.
            Assert.Equal(settler, Unit<MoveableObject>("Settler " + settler).ObjectStats.factionNumber);
        }
        Assert.True(GameObjectNamed("Faction Buttons").activeSelf);
        Assert.Equal(scene.assets.factions[0].Color, GameObjectNamed("Faction Panel").GetComponent<UnityEngine.UI.Image>().color);
        Assert.EndsWith("Faction: Azure League", Unit<MoveableObject>("Settler 2").GetStringForTooltip());

        // Paging goes from Crimson Union through the other factions to All Factions, and next from
        // that page wraps back to Crimson Union.
        Assert.Contains("Azure League:", Run("faction next"));
        Assert.Contains("All Factions:", Run("faction next", "faction next", "faction next"));
        Assert.Contains("Active Data:", Run("faction prev", "faction next"));
        Assert.Contains("Crimson Union:", Run("faction next"));

        // Turning factions off also waits for reset, which then restores a single settler and
        // hides the faction buttons.
        Run("factions off", "reset");
        Assert.Equal(1, Count(ObjectType.Settler));
        Assert.False(GameObjectNamed("Faction Buttons").activeSelf);
    }

    [Fact]
    public void RestartReplaysToTheCurrentFrameWithTheNewSettingsAndStopsPlayback()
    {
        Seek(500);
        Run("factions on");
        // Restart rebuilds with the new setting and replays to the current frame, and the result
        // must match a reset followed by a seek to 500.
        string printed = Run("restart");
        Assert.Equal(500, Handler.currentFrame);
        Assert.Contains("Faction Text: Crimson Union:", printed);
        Assert.Equal(4, Count(ObjectType.Settler));
        string restarted = Snapshot();
        Run("reset");
        Seek(500);
        Assert.Equal(restarted, Snapshot());

        // Restart during playback must stop it and keep the frame reached, so the wait after it
        // adds nothing.
        Run("play", "wait 0.5");
        int playedTo = Handler.currentFrame;
        Run("restart", "wait 0.5");
        Assert.False(Handler.playing);
        Assert.Equal(playedTo, Handler.currentFrame);
    }

    /// <summary>
    /// Returns the first object of that name; when there is none, Find gives null and the member
    /// access throws.
    /// </summary>
    static GameObject GameObjectNamed(string name)
    {
        return Host.FindAll<Transform>().Find(transform => transform.name == name).gameObject;
    }
}

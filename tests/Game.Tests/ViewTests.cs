/*
 * Drives inspection, tracking, camera and slides through Run commands aimed at screen points. The
 * results are read from unit flags, named UI images and texts, and the camera rig's transforms.
 * Screen points come from projecting a unit through the scene's main camera, so a mouse or click
 * lands on that unit wherever the camera has moved. The camera is handled as a chain:
 * CameraControl.Instance moves in the world, the main camera's parent tilts, and that parent's
 * parent rotates.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary> Jobs 8 to 11: inspect, track, camera and presentation. </summary>
public class ViewTests : SceneTest
{
    /// <summary>
    /// Formats the unit's screen point as x and y in the invariant culture, so the numbers keep a
    /// point as decimal separator under any locale.
    /// </summary>
    string At(Object unit)
    {
        Vector3 point = scene.mainCamera.WorldToScreenPoint(unit.transform.position);
        return point.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " "
            + point.y.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// First Image with that name, or null when none exists.
    /// </summary>
    static Image ImageNamed(string name)
    {
        return Host.FindAll<Image>().Find(image => image.name == name);
    }

    static Transform Tilt => Camera.main.transform.parent;

    [Fact]
    public void HoverShowsTheTooltipAClickSelectsAndASecondClickDeselects()
    {
        Seek(100);
        FixedObject station = Unit<FixedObject>("Station 1");

        // Hovering must highlight without selecting, and moving to 1 1, which the test expects to
        // hit nothing, must hide the tooltip and clear the highlight.
        Assert.Contains("Tooltip Text: Station 1:", Run("mouse " + At(station)));
        Assert.True(station.highlighted);
        Assert.True(ImageNamed("Highlight Ring").enabled);
        Assert.Contains("Tooltip Text: (hidden)", Run("mouse 1 1"));
        Assert.False(station.highlighted);

        // A click on the already selected unit toggles it off.
        Assert.Contains("Selected Text: Station 1:", Run("click " + At(station)));
        Assert.True(station.selected);
        Assert.True(ImageNamed("Selected Ring").enabled);
        Assert.Contains("Selected Text: (hidden)", Run("click " + At(station)));
        Assert.False(station.selected);

        // A seek must drop the selection and hide its ring.
        Run("click " + At(station));
        Assert.Contains("Selected Text: (hidden)", Seek(50));
        Assert.False(ImageNamed("Selected Ring").enabled);
    }

    [Fact]
    public void TheEffectsToggleShowsEveryLineOrOnlyTheSelectedOnes()
    {
        Seek(100);
        FixedObject station = Unit<FixedObject>("Station 1");
        Run("click " + At(station));

        // With effects on, an unselected gatherer draws its trail; with them off, only the
        // selected station keeps one.
        Run("effects on", "forward");
        Assert.Matches(@"Gatherer 1 at \d+ \d+ line trail\r?\n", Run("look"));
        Run("effects off", "forward");
        string look = Run("look");
        Assert.Matches(@"Gatherer 1 at \d+ \d+\r?\n", look);
        Assert.Matches(@"Station 1 at \d+ \d+ line trail\r?\n", look);
    }

    [Fact]
    public void AnotherUnitSwitchesTheSelectionAndAnInactiveUnitDropsIt()
    {
        // goto selects and tracks the settler, which must go inactive within 60 frames; that must
        // end tracking and hide the selection text.
        Run("goto Settler");
        Assert.True(scene.uiManager.trackingActive);
        for (int frame = 0; frame < 60; frame++)
        {
            Run("forward");
        }
        Assert.False(scene.uiManager.trackingActive);
        Assert.False(Host.FindAll<TMPro.TMP_Text>().Find(text => text.name == "Selected Text").enabled);

        Seek(100);
        Run("goto Gatherer");
        // Clicking another unit moves the selection to it and stops tracking.
        Run("click " + At(Unit<FixedObject>("Station 1")));
        Assert.True(Unit<FixedObject>("Station 1").selected);
        Assert.False(Unit<MoveableObject>("Gatherer 1").selected);
        Assert.False(scene.uiManager.trackingActive);
    }

    [Fact]
    public void TrackingFollowsTheSelectedUnitAndGotoPicksOneOfAType()
    {
        Seek(100);
        // Tracking the clicked refiner must centre the rig on it in x at once.
        Run("click " + At(Unit<FixedObject>("Refiner 1")), "track on");
        Vector3 refiner = Unit<FixedObject>("Refiner 1").transform.position;
        Assert.Equal(refiner.x, CameraControl.Instance.transform.position.x, 3);

        // goto also turns the track toggle on, and one second of play must keep the rig over the
        // moving gatherer.
        Run("goto Gatherer");
        MoveableObject gatherer = Unit<MoveableObject>("Gatherer 1");
        Assert.True(gatherer.selected);
        Assert.True(scene.trackToggle.isOn);
        Run("play", "wait 1");
        Assert.Equal(gatherer.transform.position.x, CameraControl.Instance.transform.position.x, 3);
        Assert.Equal(gatherer.transform.position.z, CameraControl.Instance.transform.position.z, 3);

        // No settler is picked at this frame, so the gatherer stays selected, and a pan must
        // switch tracking off.
        Run("goto Settler");
        Assert.True(gatherer.selected);
        Run("pan 20 0");
        Assert.False(scene.trackToggle.isOn);
    }

    [Fact]
    public void PanMovesAgainstTheDragFasterHigherAndZoomTiltsWithinItsRange()
    {
        Vector3 start = CameraControl.Instance.transform.position;
        // A 100 drag in x moves the rig the other way by 400/6, about 66.67, at the starting
        // height, with z unchanged.
        Run("pan 100 0");
        Assert.Equal(start.x - 400f / 6, CameraControl.Instance.transform.position.x, 2);
        Assert.Equal(start.z, CameraControl.Instance.transform.position.z, 2);

        // Zooming in by 5 must leave a height of 73.75 with the camera still straight down at 90
        // degrees; 3 more tilts it below 90, and the same drag then moves less because the rig is
        // lower.
        Run("zoom 5");
        Assert.Equal(73.75f, CameraControl.Instance.transform.position.y, 2);
        Assert.Equal(90, Tilt.localEulerAngles.x, 2);
        Run("zoom 3");
        Assert.True(Tilt.localEulerAngles.x < 90);
        float x = CameraControl.Instance.transform.position.x;
        Run("pan 100 0");
        Assert.True(x - CameraControl.Instance.transform.position.x < 400f / 6);

        // Height stays within 0..200 whatever the zoom; at the bottom the tilt reaches 0.1 degrees
        // and the tilt transform sits 5.1 back.
        Run("zoom -100");
        Assert.Equal(200, CameraControl.Instance.transform.position.y);
        Run("zoom 1000");
        Assert.Equal(0, CameraControl.Instance.transform.position.y);
        Assert.Equal(0.1f, Tilt.localEulerAngles.x, 3);
        Assert.Equal(-5.1f, Tilt.localPosition.z, 2);
    }

    [Fact]
    public void RotationTurnsOnlyBelowFullTiltAndEasesBackAtFullTilt()
    {
        Transform rotate = Tilt.parent;
        // At full tilt, rotation must do nothing.
        Run("rotate 30");
        Assert.Equal(0, rotate.localEulerAngles.y);

        Run("zoom 5", "zoom 3", "rotate 30");
        Assert.Equal(30, rotate.localEulerAngles.y, 2);

        // Zooming back out to full tilt must start easing the turn back, reaching 0 within a
        // second.
        Run("zoom -10");
        Assert.True(rotate.localEulerAngles.y > 0);
        Run("wait 1");
        Assert.Equal(0, rotate.localEulerAngles.y, 2);
    }

    [Fact]
    public void SlidesShowPageToggleContentAndApplyTheirSettings()
    {
        // The panel sits at -600 when hidden and at 0 when shown, so partway through its
        // one-second slide it must lie strictly between the two.
        Transform panel = scene.presentation.transform;
        GameObject overview = Unit<SlideLogic>("Overview").gameObject;
        GameObject gatherers = Unit<SlideLogic>("Gatherers").gameObject;

        Run("slides show");
        Assert.InRange(panel.localPosition.y, -599, -1);
        Assert.True(overview.activeSelf);
        Assert.Equal(200, CameraControl.Instance.transform.position.y);
        Run("wait 1");
        Assert.Equal(0, panel.localPosition.y);
        Assert.Contains("Overview Content: A seeded", Run("slides content"));
        Assert.Contains("Overview Content: (hidden)", Run("slides content"));
        Run("slides prev");
        Assert.True(overview.activeSelf);

        // The Gatherers slide applies its settings on entry: white skybox, frame 100, paused,
        // gatherer tracking. Leaving it restores the default skybox and must not start playback.
        Run("slides next");
        Assert.False(overview.activeSelf);
        Assert.True(gatherers.activeSelf);
        Assert.Equal("White Skybox", RenderSettings.skybox.name);
        Assert.Equal(100, Handler.currentFrame);
        Assert.False(Handler.playing);
        Assert.Equal(ObjectType.Gatherer, scene.uiManager.trackedType);
        Run("slides prev", "wait 2");
        Assert.False(Handler.playing);
        Assert.Equal("Skybox", RenderSettings.skybox.name);

        // The second next stays on Gatherers and starts playback. After 21 seconds the frame must
        // still be within 10 of 100, and after another 1.1 seconds the rig must sit 5 to the
        // gatherer's side in x.
        Run("slides next", "slides next");
        Assert.True(gatherers.activeSelf);
        Assert.True(Handler.playing);
        Run("wait 21");
        Assert.InRange(Handler.currentFrame, 100, 110);
        Run("wait 1.1");
        Assert.True(Handler.playing);
        Assert.Equal(Unit<MoveableObject>("Gatherer 1").transform.position.x + 5, CameraControl.Instance.transform.position.x, 3);
        // Showing again slides the panel back to -600 and deactivates the slide.
        Run("slides show", "wait 1");
        Assert.Equal(-600, panel.localPosition.y);
        Assert.False(overview.activeSelf);
    }
}

/*
 * Turns console lines into simulated player input and prints what the screen would show. Main
 * builds the scene through SceneBuilder and hands each line to Run. Run maps the first word to a
 * PlayerInput message, a direct UI value change or a Handler call. It then advances one frame at a
 * fixed 1/60 second and prints every TMP_Text whose visible text changed since it was last
 * printed. The constructor runs one frame first, so Start runs and the starting texts print as a
 * baseline. Only "wait" runs several frames, and "look" prints the camera view without advancing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UI;

/// <summary>
/// The console start, playing the host's part: loads the scene, runs frames at 60 a second and
/// turns each typed line into the input messages and UI events the scene wires, then prints every
/// on-screen text that changed.
/// </summary>
public class Program
{
    /// <summary>
    /// Every frame, including those inside Drag, advances the clock by the same 1/60 second, so two
    /// seconds of "wait" is 120 frames.
    /// </summary>
    const float FrameTime = 1f / 60f;

    readonly SceneBuilder scene;
    readonly TextWriter output;
    /// <summary>
    /// Holds the last printed text of each TMP_Text, with null standing for hidden or empty. A text
    /// missing here also reads as null, so one first seen hidden prints nothing.
    /// </summary>
    readonly Dictionary<TMP_Text, string> shownTexts = new Dictionary<TMP_Text, string>();

    public Program(SceneBuilder scene, TextWriter output)
    {
        this.scene = scene;
        this.output = output;
        RunFrames(1);
    }

    public static void Main()
    {
        var program = new Program(SceneBuilder.Build(), Console.Out);
        string line;
        bool running = true;
        while (running && (line = Console.ReadLine()) != null)
        {
            try
            {
                // A command that throws, such as a number that fails to parse, is logged and the
                // loop goes on; only "quit" or the end of input stops it.
                running = program.Run(line);
            }
            catch (Exception exception)
            {
                UnityEngine.Debug.LogError(exception);
            }
        }
    }

    /// <summary> Runs one typed command; false once it is quit. </summary>
    public bool Run(string line)
    {
        // Empty entries are dropped, so repeated spaces are harmless and a blank line returns
        // before any frame runs.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        // Commands that take a word get "" when it is missing, so "factions" alone turns that
        // toggle off and "seed" alone sets an empty seed text.
        string argument = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "play":
                // These actions are only sent as pressed (1); no release message follows.
                Send("OnPlayPause", 1);
                break;
            case "forward":
                Send("OnForward", 1);
                break;
            case "back":
                Send("OnBackward", 1);
                break;
            case "click":
                MoveMouse(Number(words, 1), Number(words, 2));
                Send("OnLeftClick", 1);
                break;
            case "mouse":
                MoveMouse(Number(words, 1), Number(words, 2));
                break;
            case "pan":
                Drag("OnPan", Number(words, 1), Number(words, 2));
                break;
            case "rotate":
                Drag("OnRightClick", Number(words, 1), 0);
                break;
            case "zoom":
                // The scroll is set only around the message and cleared afterwards, so later
                // frames read no leftover scroll.
                InputState.Change(Mouse.current.scroll, new Vector2(0, Number(words, 1)));
                Send("OnZoom", 1);
                InputState.Change(Mouse.current.scroll, Vector2.zero);
                break;
            case "seek":
                // The value is set between the slider's down and up events, as a drag of the
                // handle would do.
                scene.uiManager.SliderDown();
                scene.slider.value = Number(words, 1);
                scene.uiManager.SliderUp();
                break;
            case "seed":
                scene.seedField.text = argument;
                scene.uiManager.SetSeed();
                break;
            case "reset":
                scene.uiManager.Reset();
                break;
            case "restart":
                scene.handler.StartSimFromTarget();
                break;
            case "faster":
            case "slower":
                scene.handler.PlaybackSpeed(words[0] == "faster");
                break;
            case "factions":
                scene.factionsToggle.isOn = argument == "on";
                break;
            case "faction":
                scene.uiManager.SelectFaction(argument == "next");
                break;
            case "effects":
                scene.effectsToggle.isOn = argument == "on";
                break;
            case "track":
                scene.trackToggle.isOn = argument == "on";
                break;
            case "goto":
                // The options are the ObjectType names SceneBuilder puts in the dropdown, matched
                // ignoring case, so "goto trader" picks the Trader entry. An unknown name prints a
                // message and runs no frame.
                int index = scene.typeDropdown.options.FindIndex(option => string.Equals(option.text, argument, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                {
                    output.WriteLine("No such type: " + argument);
                    return true;
                }
                scene.typeDropdown.value = index;
                scene.uiManager.GoToTypeFromList();
                break;
            case "slides":
                // The word's place in this array is the button index passed to Clicked: show 0,
                // next 1, prev 2, content 3.
                int button = Array.IndexOf(new[] { "show", "next", "prev", "content" }, argument);
                if (button < 0)
                {
                    output.WriteLine("slides takes show, next, prev or content");
                    return true;
                }
                scene.presentation.Clicked(button);
                break;
            case "wait":
                // Seconds become frames at 60 a second, rounded and never fewer than one: "wait
                // 0.5" runs 30 frames and "wait 0" still runs 1. It returns here because RunFrames
                // has already printed.
                RunFrames(Math.Max(1, (int)Math.Round(Number(words, 1) * 60)));
                return true;
            case "look":
                // Looking neither advances a frame nor prints changed texts.
                Look();
                return true;
            case "quit":
                return false;
            default:
                output.WriteLine("Unknown command: " + line.Trim());
                return true;
        }
        // Every other command gets one frame, so its effects reach Update before the changed texts
        // are printed.
        RunFrames(1);
        return true;
    }

    static float Number(string[] words, int index)
    {
        // A missing number counts as 0, so "click" alone moves the pointer to (0, 0) first.
        // Parsing uses the invariant culture, so "1.5" reads the same in every locale.
        return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : 0;
    }

    /// <summary> PlayerInput's message for an action, pressed at 1 and released at 0. </summary>
    void Send(string message, float actuation)
    {
        scene.input.SendMessage(message, new InputValue(actuation));
    }

    static void MoveMouse(float x, float y)
    {
        InputState.Change(Mouse.current.position, new Vector2(x, y));
    }

    /// <summary> Holds the action while the mouse moves by (dx, dy), at most 10 pixels a frame. </summary>
    void Drag(string message, float dx, float dy)
    {
        Send(message, 1);
        // The step count is the larger distance divided by 10, rounded up and at least one, and
        // each step runs a frame with the action held. For example, "pan 25 -5" takes 3 steps of
        // about 8.3 and -1.7 pixels, and "rotate 0" still holds for one frame. These frames print
        // nothing until the RunFrames(1) that follows in Run.
        int steps = Math.Max(1, (int)Math.Ceiling(Math.Max(Math.Abs(dx), Math.Abs(dy)) / 10));
        for (int step = 0; step < steps; step++)
        {
            // Each step starts from the current position, so the drag is relative to wherever the
            // pointer already is.
            Vector2 position = Mouse.current.position.ReadValue();
            MoveMouse(position.x + dx / steps, position.y + dy / steps);
            Host.Frame(FrameTime);
        }
        Send(message, 0);
    }

    void RunFrames(int frames)
    {
        for (int frame = 0; frame < frames; frame++)
        {
            Host.Frame(FrameTime);
        }
        PrintChangedTexts();
    }

    void PrintChangedTexts()
    {
        foreach (TMP_Text text in Host.FindAll<TMP_Text>())
        {
            // Inactive, disabled and empty texts all count as hidden.
            string shown = text.isActiveAndEnabled && text.text != "" ? text.text : null;
            shownTexts.TryGetValue(text, out string before);
            if (shown != before)
            {
                // Continuation lines of a multi-line text are indented by four spaces under its
                // name.
                output.WriteLine(text.name + ": " + (shown == null ? "(hidden)" : shown.Replace("\n", "\n    ")));
                shownTexts[text] = shown;
            }
        }
    }

    /// <summary> The renderer's part: the camera, the visible UI images and every object on screen, with its drawn line and trail. </summary>
    void Look()
    {
        Transform camera = scene.mainCamera.transform;
        Vector3 angles = camera.rotation.eulerAngles;
        output.WriteLine("Camera at " + camera.position + ", pitch " + angles.x.ToString("F1", CultureInfo.InvariantCulture)
            + ", yaw " + angles.y.ToString("F1", CultureInfo.InvariantCulture) + ", skybox " + RenderSettings.skybox.name);
        foreach (Image image in Host.FindAll<Image>())
        {
            if (image.isActiveAndEnabled)
            {
                // The Vector2 cast drops z, so only the image's x and y are printed.
                output.WriteLine(image.name + " at " + (Vector2)image.transform.position + " " + image.color);
            }
        }
        foreach (Object unit in Host.FindAll<Object>())
        {
            // A positive z means the point is in front of the camera; together with the x and y
            // bounds, this keeps only objects whose centre falls on screen.
            Vector3 point = scene.mainCamera.WorldToScreenPoint(unit.transform.position);
            if (unit.GetComponent<MeshRenderer>().enabled && point.z > 0
                && point.x >= 0 && point.x < Screen.width && point.y >= 0 && point.y < Screen.height)
            {
                // The line and trail flags come from the LineRenderer and TrailRenderer that every
                // prefab built by SceneBuilder carries; coordinates are rounded to whole pixels.
                output.WriteLine(unit.name + " at " + string.Format(CultureInfo.InvariantCulture, "{0:F0} {1:F0}", point.x, point.y)
                    + (unit.GetComponent<LineRenderer>().enabled ? " line" : "") + (unit.GetComponent<TrailRenderer>().enabled ? " trail" : ""));
            }
        }
    }
}

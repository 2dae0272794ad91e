/*
 * Tests the console in the konsl scene. The constructor builds a BootSequence prefab, registers
 * konsl with a console, cable, fan, booter and player, registers kimmok_shared and the konslevel
 * ball level, and loads konsl. Entering the booter's trigger puts the prefab's clone on screen;
 * its text runs through a script from justTexts before konslevel loads, and levelcam then renders
 * that level onto the console screen. Leaving shuts everything off, a too-short script fails the
 * boot, and a win on the console level powers the cable and then the fan.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>J13: the console in konsl that boots and shows a ball level; J14's console win.</summary>
public class GameConsoleTests : GameTest
{
    /// <summary>
    /// These fields are assigned inside the konsl scene builder, so they hold values only after
    /// Load("konsl").
    /// </summary>
    RunningKimmokkerConsole console;
    ConsoleRunningBooter booter;
    BootSequence bootPrefab;
    Collider player;
    PowerActivatable fan;
    readonly Texture2D offTexture = new Texture2D(1, 1);

    /// <summary>
    /// For example, Script(3) is "line0\nline1\nline2": the lines line0 through line(n-1), joined
    /// with newlines.
    /// </summary>
    static string Script(int lines) => string.Join("\n", Enumerable.Range(0, lines).Select(i => "line" + i));

    public GameConsoleTests()
    {
        bootPrefab = Prefab("bootSequence", Make<BootSequence>("bootSequence"));
        bootPrefab.tmpro = Add<TMPro.TextMeshPro>(bootPrefab);
        bootPrefab.cam = Make<Camera>("bootcam");
        bootPrefab.cam.transform.parent = bootPrefab.transform;
        bootPrefab.rt = new RenderTexture(64, 64, 0);
        bootPrefab.justTexts = new List<string> { Script(40) };
        // Both ends are 0.01, so the curve stays flat at 0.01.
        bootPrefab.randomSpread = AnimationCurve.EaseInOut(0, 0.01f, 1, 0.01f);
        StandIn.RegisterScene("konsl", () =>
        {
            MainCam();
            // The console is made inactive so its fields are set before OnEnable runs.
            console = Make<RunningKimmokkerConsole>("console", default, false);
            console.levelName = "konslevel";
            console.screen = Add<MeshRenderer>(console);
            console.cable = Make<PowerDeliveringCable>("cable");
            console.cable.rend = Add<LineRenderer>(console.cable);
            fan = console.cable.connectedTo = Make<PowerActivatable>("fan");
            // The fan's rotator and animator start disabled; the win test expects both enabled
            // once power reaches the fan.
            Add<SteadyRotator>(fan).enabled = false;
            Add<Animator>(fan).enabled = false;
            booter = Make<ConsoleRunningBooter>("booter");
            booter.targetConsole = console;
            booter.consoleTurnedOffTexture = offTexture;
            player = Actor();
        });
        RegisterShared();
        RegisterBallLevel("konslevel");
        Load("konsl");
    }

    /// <summary>
    /// Returns null when no clone exists, because the null-conditional skips GetComponent when
    /// GameObject.Find finds nothing.
    /// </summary>
    BootSequence Boot => GameObject.Find("bootSequence(Clone)")?.GetComponent<BootSequence>();

    [Fact]
    public void EnteringBootsTheScriptThenShowsTheLevelAndLeavingStopsIt()
    {
        Enter(booter, player);
        var screen = Boot.tmpro;
        // The clone's screen texture is the very RenderTexture given to the prefab, so the check
        // uses Assert.Same.
        Assert.Same(bootPrefab.rt, console.screen.material.mainTexture);
        Assert.StartsWith("ES OS 7.93.2 Starting up ...\n\nline0", screen.text.Replace("\r", ""));
        // Up to 200 frames are allowed for the boot, and the loop stops as soon as konslevel is
        // loaded.
        for (int i = 0; i < 200 && !Loaded("konslevel"); i++) Frame();
        Assert.Contains("line39", screen.text);
        Assert.Contains("SWAP TO GRAPHICS MODE", screen.text);
        Assert.DoesNotContain("line0", screen.text);
        Assert.True(Boot == null && Loaded("kimmok_shared"));
        Assert.NotNull(Camera.main.GetComponent<Blitt>());

        // One more frame removes the Blitt and puts konslevel's roots and the ball on the
        // CONSOLEWORLD layer. levelcam's culling mask is that layer alone, and its target texture
        // is what the screen shows.
        Frame();
        Assert.Null(Camera.main.GetComponent<Blitt>());
        int world = LayerMask.NameToLayer("CONSOLEWORLD");
        Assert.All(SceneManager.GetSceneByName("konslevel").GetRootGameObjects(), r => Assert.Equal(world, r.layer));
        Assert.Equal(world, ball.gameObject.layer);
        Assert.True(levelcam.enabled);
        Assert.Equal(1 << world, levelcam.cullingMask);
        Assert.Same(levelcam.targetTexture, console.screen.material.mainTexture);

        Exit(booter, player);
        // Two frames after leaving, levelcam is off, the console is inactive, konslevel is
        // unloaded and the screen shows the off texture.
        Frame(2);
        Assert.False(levelcam.enabled || console.gameObject.activeSelf || Loaded("konslevel"));
        Assert.Same(offTexture, console.screen.material.mainTexture);
    }

    [Fact]
    public void ShortScriptFailsIntoEchoingErrorAndTheNextBootInsistsOnALongOne()
    {
        // A 3-line script ends, within 0.5 s, in a ScriptTooShortException message and BOOT
        // FAILURE on the screen.
        bootPrefab.justTexts = new List<string> { Script(3) };
        Enter(booter, player);
        var failed = Boot;
        StandIn.Run(0.5f);
        Assert.Contains("ScriptTooShortException", failed.tmpro.text);
        Assert.Contains("BOOT FAILURE", failed.tmpro.text);
        // Text typed during the failed state is appended to the screen text, and the boot never
        // loads kimmok_shared.
        Input.inputString = "hey";
        Frame();
        Assert.EndsWith("hey", failed.tmpro.text);
        Assert.False(failed.isBooted || Loaded("kimmok_shared"));

        Exit(booter, player);
        Frame(2);
        // Unity's overloaded == reports a destroyed object as null, so this checks that leaving
        // destroyed the failed sequence.
        Assert.True(failed == null);
        // Thirty short scripts and then one 40-line script: this boot is expected to load
        // konslevel within 1.5 s and to clear lastFailed.
        bootPrefab.justTexts = Enumerable.Repeat(Script(3), 30).Append(Script(40)).ToList();
        Enter(booter, player);
        StandIn.Run(1.5f);
        Assert.True(Loaded("konslevel"));
        Assert.False(BootSequence.lastFailed);
    }

    [Fact]
    public void WinOnAConsoleLevelPowersTheCableThenItsTarget()
    {
        Enter(booter, player);
        // 1.5 s is enough here for the boot to finish and load konslevel.
        StandIn.Run(1.5f);
        Enter(win, ball);
        Assert.True(Object.FindObjectOfType<OrigoKimmokkerer>().haveWon);
        // 0.6 s after the win konslevel is unloaded, the fader is at 0 and the cable is yellow,
        // while the fan stays off. 2 s later the fan runs, after 2 s more the cable is black
        // again, and levelIndex stays 0.
        StandIn.Run(0.6f);
        Assert.False(Loaded("konslevel"));
        Assert.Equal(0f, handler.allFader.alpha);
        Assert.Equal(Color.yellow, console.cable.rend.material.color);
        Assert.False(fan.GetComponent<SteadyRotator>().enabled);
        StandIn.Run(2f);
        Assert.True(fan.GetComponent<SteadyRotator>().enabled && fan.GetComponent<Animator>().enabled);
        StandIn.Run(2f);
        Assert.Equal(Color.black, console.cable.rend.material.color);
        Assert.Equal(0, handler.levelIndex);
    }
}

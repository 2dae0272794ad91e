/*
 * Drives one Zalgo component through its Escape-key stages in order, so each stage builds on the
 * state the previous one left. A plain Escape with no touches does nothing. Escape with five
 * touches starts a looping tone and a 256-point line. Escape with Insert and F12 held starts a
 * microphone replay. A further Escape spawns Rigidbody2D hallucinations and an iTween shake on the
 * main camera.
 */
using UnityEngine;
using Xunit;

/// <summary>J16: the Zalgo easter egg.</summary>
public class GameZalgoTests : GameTest
{
    [Fact]
    public void SecretEscapeRunsToneThenMicReplayThenHallucinationsForThirtySeconds()
    {
        var place = new Vector3(0, 1, -10);
        MainCam().transform.position = place;
        for (int i = 0; i < 5; i++) Make<MeshRenderer>("prop" + i);
        var zalgo = Make<Zalgo>("zalgo");
        zalgo.clibb = new AudioClip();
        Tap(KeyCode.Escape);
        Assert.Null(zalgo.GetComponent<LineRenderer>());

        Input.touches = new Touch[5]; // the fifth finger has just come down
        Tap(KeyCode.Escape);
        Input.touches = new Touch[0];
        var tone = zalgo.GetComponent<AudioSource>();
        Assert.True(tone.isPlaying && tone.loop);
        Assert.Same(zalgo.clibb, tone.clip);
        Assert.Equal(256, zalgo.GetComponent<LineRenderer>().positionCount);
        Input.acceleration = new Vector3(0, 0.1f, 0);
        // The pitch is read only after a Frame, so the acceleration set just above has been
        // applied to the tone.
        Frame();
        Assert.Equal(0.5f, tone.pitch, 4);

        StandIn.Press(KeyCode.Insert);
        StandIn.Press(KeyCode.F12);
        Tap(KeyCode.Escape);
        Assert.True(Microphone.IsRecording(""));
        var replay = System.Array.Find(Object.FindObjectsOfType<AudioSource>(), a => a != tone);
        Assert.True(replay.isPlaying);
        Assert.Equal("Microphone", replay.clip.name);
        Assert.Equal(0.5f, replay.pitch, 4);
        Assert.True(Vector3.Distance(new Vector3(-2.88f, 0, -5), zalgo.GetComponent<LineRenderer>().positions[0]) < 1e-4f);

        Tap(KeyCode.Escape);
        StandIn.Run(1.5f);
        Assert.NotEmpty(Object.FindObjectsOfType<Rigidbody2D>());
        Assert.NotNull(Camera.main.GetComponent<iTween>());
        StandIn.Run(30f);
        // After 31.5 s the count is taken, and it is taken again 3 s later; equal counts show
        // spawning has stopped once the thirty seconds are over.
        int hallucinations = Object.FindObjectsOfType<Rigidbody2D>().Length;
        StandIn.Run(3f);
        Assert.Equal(hallucinations, Object.FindObjectsOfType<Rigidbody2D>().Length);
        // The camera's shakes have ended, and it is back in its place.
        StandIn.Run(2f);
        Assert.Null(Camera.main.GetComponent<iTween>());
        Assert.Equal(place, Camera.main.transform.position);
    }
}

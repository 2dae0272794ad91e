/*
 * Checks the end of the story in postConsol: EndControl enables its extend animator between 174
 * and 294 frames after the scene starts. The last credit trigger starts the credits animator, then
 * the FadeCanvas animator starts, and finally the application quits with timeScale 0.
 */
using UnityEngine;
using Xunit;

/// <summary>J12: the credits and the end of the story.</summary>
public class GameEndTests : GameTest
{
    [Fact]
    public void LastCreditTriggerStartsCreditsThenFadeAndQuit()
    {
        EndControl end = null;
        FadeCanvas fade = null;
        StandIn.RegisterScene("postConsol", () =>
        {
            fade = Make<FadeCanvas>("FadeCanvas");
            Add<Animator>(fade).enabled = false;
            end = Make<EndControl>("end");
            end.extendAnim = Make<Animator>("extend");
            end.extendAnim.enabled = false;
            end.lasttrigg = Make<CreditTrigg>("lastCredits");
            end.lasttrigg.animator = Make<Animator>("credits");
            end.lasttrigg.animator.enabled = false;
        });
        Load("postConsol");
        var player = Actor();
        Frame(174); // 2.9 s; frames, as a quit stops scaled time
        Assert.False(end.extendAnim.enabled);
        Frame(120);
        Assert.True(end.extendAnim.enabled);
        Assert.False(fade.GetComponent<Animator>().enabled);

        Enter(end.lasttrigg, player);
        Assert.True(end.lasttrigg.animator.enabled);
        // At the existing note's rate of 174 frames per 2.9 s, 54 frames is 0.9 s to the fade and
        // 12 more frames (0.2 s) reach the quit.
        Frame(54);
        Assert.True(fade.GetComponent<Animator>().enabled);
        Assert.Equal(1f, Time.timeScale);
        Frame(12);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Application.quitRequested);
    }
}

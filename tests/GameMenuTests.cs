/*
 * Tests the main menu and ExtraGuffSceneLoader. The constructor registers mainmenu with the menu
 * and a FadeCanvas, then loads it. Space fades and switches to NoWayHome. The loader adds
 * NoWayHome_extraguff layer scenes and reacts to the T, Y and F1 keys and to a fall, and the
 * menu's buttons load their scenes.
 */
using UnityEngine;
using Xunit;

/// <summary>J10: the main menu and the extra layer scene loader.</summary>
public class GameMenuTests : GameTest
{
    FadeCanvas fade;

    public GameMenuTests()
    {
        StandIn.RegisterScene("mainmenu", () =>
        {
            Make<HIWTHIMainMenu>("menu");
            fade = Make<FadeCanvas>("FadeCanvas");
            Add<Animator>(fade).enabled = false;
        });
        Load("mainmenu");
    }

    [Fact]
    public void SpaceFadesAndLoadsNoWayHomeASecondLater()
    {
        Tap(KeyCode.Space);
        Assert.True(fade.GetComponent<Animator>().enabled);
        StandIn.Run(0.9f);
        // At 0.9 s the menu is still active; by 1.1 s NoWayHome is, and the FadeCanvas lasts at
        // most one more second.
        Assert.Equal("mainmenu", Active);
        StandIn.Run(0.2f);
        Assert.Equal("NoWayHome", Active);
        Assert.True(fade != null); // kept across the load to cover the switch
        StandIn.Run(1f);
        Assert.True(fade == null);
    }

    [Fact]
    public void ExtraGuffLoadsLayersAndHandlesSpeedFallAndJumpKeys()
    {
        // With skipextra1 true, extraguff1 is left out while extraguff0 and extraguff4 load.
        ExtraGuffSceneLoader.skipextra1 = true;
        Transform player = null;
        Camera cam = null;
        StandIn.RegisterScene("NoWayHome", () =>
        {
            player = Add<ExtraGuffSceneLoader>(Make<Transform>("Player")).transform;
            cam = MainCam();
        });
        StandIn.RegisterScene("konsl", () => Make<ExtraGuffSceneLoader>("loader"));
        Load("NoWayHome");
        Assert.True(Loaded("NoWayHome_extraguff0") && Loaded("NoWayHome_extraguff4"));
        Assert.False(Loaded("NoWayHome_extraguff1"));

        // Holding T gives timeScale 3, and releasing it gives 1.
        StandIn.Press(KeyCode.T);
        Frame();
        Assert.Equal(3f, Time.timeScale);
        StandIn.Release(KeyCode.T);
        Frame();
        Assert.Equal(1f, Time.timeScale);

        // At y = -250 the camera pitch decides: at -30 the scene stays, while at +30 konsl becomes
        // active and the extra layers are unloaded.
        player.position = new Vector3(0, -250, 0);
        cam.transform.rotation = Quaternion.Euler(-30, 0, 0); // looking up: keeps falling
        Frame();
        Assert.Equal("NoWayHome", Active);
        cam.transform.rotation = Quaternion.Euler(30, 0, 0);
        Frame();
        Assert.Equal("konsl", Active);
        Assert.False(Loaded("NoWayHome_extraguff0"));

        // F1 returns to mainmenu.
        Tap(KeyCode.F1);
        Assert.Equal("mainmenu", Active);
    }

    [Fact]
    public void YFlipsTheLayerSkipOncePerPressAndButtonsLoadTheirScenes()
    {
        // GameTest resets skipextra1 to false. Pressing Y flips it to true, and a second held
        // frame does not flip it back.
        StandIn.Press(KeyCode.Y);
        Frame();
        Assert.True(ExtraGuffSceneLoader.skipextra1);
        Frame();
        Assert.True(ExtraGuffSceneLoader.skipextra1);
        StandIn.Release(KeyCode.Y);

        var menu = Object.FindObjectOfType<HIWTHIMainMenu>();
        // StartKimmoke is expected to make kimmoklevel0 active, and StartConsol to make konsl
        // active.
        menu.StartKimmoke();
        Frame();
        Assert.Equal("kimmoklevel0", Active);
        Load("mainmenu");
        Object.FindObjectOfType<HIWTHIMainMenu>().StartConsol();
        Frame();
        Assert.Equal("konsl", Active);
    }
}

/*
 * Tests the pieces of the NoWayHome level one by one. LoadStairs registers and loads a scene with
 * the FirstLevelBennetFoddy level, a stairs-end trigger, a found-out trigger and the player. The
 * first two tests use that scene for the stair pass count, the timer, the tip, and a trigger
 * cooldown shared with credit triggers. The remaining tests build their objects directly: the
 * trick room teleport, the fall prevention, the home rocket carried into postConsol, and the
 * cheat, bounce and home-escape helpers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J11: the NoWayHome level.</summary>
public class GameNoWayHomeTests : GameTest
{
    /// <summary>
    /// These fields are set by LoadStairs's scene builder and are valid only after it has loaded.
    /// </summary>
    FirstLevelBennetFoddy level;
    BennetFoddyTrigg stairs, foundOut;
    Collider player;

    void LoadStairs()
    {
        StandIn.RegisterScene("NoWayHome", () =>
        {
            level = Make<FirstLevelBennetFoddy>("level");
            level.timerroot = new GameObject("timer");
            level.tipRoot = new GameObject("tip");
            level.timerText = Make<Text>("timerText");
            level.voRepeating = new AudioClip();
            stairs = Make<BennetFoddyTrigg>("stairsEnd");
            foundOut = Make<BennetFoddyTrigg>("foundOut");
            foundOut.isFoundOutTrigg = true;
            player = Actor();
        });
        Load("NoWayHome");
    }

    [Fact]
    public void ThirdStairsPassShowsTimerWithVoiceFourthTipAndFoundOutHidesBoth()
    {
        LoadStairs();
        // Passes are 2.1 s apart so each one clears the cooldown. Pass 3 shows the timer and pass
        // 4 also shows the tip.
        for (int pass = 1; pass <= 4; pass++)
        {
            Enter(stairs, player);
            Assert.Equal(pass >= 3, level.timerroot.activeSelf);
            Assert.Equal(pass >= 4, level.tipRoot.activeSelf);
            StandIn.Run(2.1f);
        }
        // The repeating voice clip is expected on the scene's AudioSource after the passes.
        Assert.Equal(level.voRepeating, UnityEngine.Object.FindObjectOfType<AudioSource>().clip);
        // The timer text parses as a TimeSpan whose total seconds match level.timer to two
        // decimals.
        Assert.Equal(level.timer, (float)TimeSpan.Parse(level.timerText.text).TotalSeconds, 2);
        Enter(foundOut, player);
        Assert.False(level.timerroot.activeSelf || level.tipRoot.activeSelf);
    }

    [Fact]
    public void SharedCooldownIgnoresQuickEntriesAndTimerShowsAfterTwoMinutes()
    {
        LoadStairs();
        var credits = Make<CreditTrigg>("credits");
        var stranger = Make<BoxCollider>("rock");
        Enter(stairs, player);
        StandIn.Run(1.9f);
        // This second stairs entry, 1.9 s after the first, is ignored, so risenCount stays 1.
        Enter(stairs, player);
        Enter(credits, player); // the cooldown is shared with the credit triggers
        Assert.Equal(1, level.risenCount);
        Assert.False(credits.beenTrigged);
        StandIn.Run(0.2f);
        Enter(stairs, stranger); // only the player counts, and does not restart the cooldown
        Enter(credits, player);
        Assert.True(credits.beenTrigged);

        // Adding the earlier 2.1 s, the timer is still hidden at about 119.1 s and shows by about
        // 120.1 s.
        StandIn.Run(117f, 0.5f);
        Assert.False(level.timerroot.activeSelf);
        StandIn.Run(1f, 0.5f);
        Assert.True(level.timerroot.activeSelf);
        // Here the found-out entry leaves the timer visible, unlike the third-pass timer in the
        // previous test.
        Enter(foundOut, player);
        Frame();
        Assert.True(level.timerroot.activeSelf);
    }

    [Fact]
    public void TrickRoomTeleportsOnlyAnActorInsideFacingTheWay()
    {
        // The actor at (11, 0, 2) is offset (1, 0, 2) from the room, so a teleport to room B at
        // (100, 0, 0) keeps that offset and lands at (101, 0, 2).
        var room = Make<TrickRoomTrigger>("trickroom", new Vector3(10, 0, 0));
        room.TrickRoomB = Make<Transform>("roomB", new Vector3(100, 0, 0));
        room.DirTransform = Make<Transform>("dir");
        var actor = Actor(new Vector3(11, 0, 2));

        Enter(room, actor);
        actor.transform.rotation = Quaternion.Euler(0, 70, 0); // dot 0.34
        Frame();
        Exit(room, actor);
        // After leaving, even a direct facing (dot 1) does not teleport.
        actor.transform.rotation = Quaternion.identity;
        Frame();
        Assert.Equal(new Vector3(11, 0, 2), actor.transform.position);

        Enter(room, actor);
        // Facing -60° gives a dot of cos 60° = 0.5 and teleports, while 0.34 did not, so the
        // threshold lies between those values.
        actor.transform.rotation = Quaternion.Euler(0, -60, 0);
        Frame();
        Assert.Equal(new Vector3(101, 0, 2), actor.transform.position);
    }

    [Fact]
    public void FallPreventTeleportsBelow200AtDownwardPitchWithMapUnseenOrFarBelow()
    {
        var cam = MainCam();
        var player = Make<Transform>("Player", new Vector3(0, 300, 0));
        var map = Make<IsVisiblePollable>("map");
        var fall = Make<HuijjFallPrevent>("fallPrevent");
        fall.player = player;
        fall.telePoint = Make<Transform>("tele", new Vector3(5, 500, 5));
        fall.mapVisiblePollable = map;
        cam.transform.rotation = Quaternion.Euler(-45, 0, 0);

        // Any collider entering arms the check. At y 300 nothing happens, and at y 100 a visible
        // map also prevents the teleport.
        Enter(fall, Make<BoxCollider>("anything"));
        Frame();
        Assert.Equal(300, player.position.y);
        player.position = new Vector3(0, 100, 0);
        map.SendMessage("OnBecameVisible");
        Frame();
        Assert.Equal(100, player.position.y);
        map.SendMessage("OnBecameInvisible");
        // With the map unseen, an x pitch of -55 still stays put, but -44 teleports the player to
        // telePoint.
        cam.transform.rotation = Quaternion.Euler(-55, 0, 0);
        Frame();
        Assert.Equal(100, player.position.y);
        cam.transform.rotation = Quaternion.Euler(-44, 0, 0);
        Frame();
        Assert.Equal(fall.telePoint.position, player.position);

        // After re-entering, a player far below at y -60000 is teleported even with the map
        // visible and the pitch at 30.
        Enter(fall, Make<BoxCollider>("anything"));
        cam.transform.rotation = Quaternion.Euler(30, 0, 0);
        map.SendMessage("OnBecameVisible");
        player.position = new Vector3(0, -60000, 0);
        Frame();
        Assert.Equal(fall.telePoint.position, player.position);
    }

    [Fact]
    public void HomeRocketClearsTheMapFadesTheSkyAndCarriesThePoseIntoPostConsol()
    {
        TriggHomeRocket rocket = null;
        GameObject carriage = null;
        StandIn.RegisterScene("NoWayHome", () =>
        {
            MainCam().transform.rotation = Quaternion.Euler(10, 20, 0);
            rocket = Add<TriggHomeRocket>(Make<BoxCollider>("rocketTrigger"));
            rocket.homeanim = Make<Animator>("home");
            rocket.bwanim = Make<Animator>("bw");
            rocket.bwanim.enabled = false;
            rocket.restOfMap = new GameObject("restOfMap");
            rocket.collpreventors = new GameObject("collpreventors");
            rocket.collpreventors.SetActive(false);
            carriage = Add<CarriageRotEtc>(Add<Rigidbody>(Make<Transform>("carriage"))).gameObject;
            carriage.transform.parent = Make<Transform>("train");
            Actor(new Vector3(7, 8, 9));
        });
        Transform restored = null;
        StandIn.RegisterScene("postConsol", () =>
        {
            MainCam();
            restored = Add<SetPosRotFromLastMapHack>(Make<Transform>("Player")).transform;
        });
        var sky = RenderSettings.skybox;
        sky.SetFloat("_Exposure", 1.63f);
        Load("NoWayHome");

        // A rock leaves the map untouched. The player's collider disables the trigger, sets
        // shouldrocketaway, starts the bw animator, shows the collision preventers, and hides the
        // rest of the map and the carriage.
        Enter(rocket, Make<BoxCollider>("rock"));
        Assert.True(rocket.restOfMap.activeSelf);
        Enter(rocket, GameObject.Find("Player").GetComponent<Collider>());
        Assert.False(rocket.GetComponent<Collider>().enabled);
        Assert.Equal(true, rocket.homeanim.parameters[Animator.StringToHash("shouldrocketaway")]);
        Assert.True(rocket.bwanim.enabled && rocket.collpreventors.activeSelf);
        Assert.False(rocket.restOfMap.activeSelf || carriage.activeSelf);

        StandIn.Run(4f);
        // After 4 s the scene skybox exposure has fallen from 1.63 to about 0.63, while the
        // material read before the load keeps 1.63.
        Assert.Equal(0.63f, RenderSettings.skybox.GetFloat("_Exposure"), 1);
        Assert.Equal(1.63f, sky.GetFloat("_Exposure"));
        // The switch to postConsol comes between 11.9 s and 12.1 s. There the player takes the old
        // actor's (7, 8, 9) position and the main camera takes the old (10, 20, 0) rotation.
        StandIn.Run(7.9f);
        Assert.Equal("NoWayHome", Active);
        StandIn.Run(0.2f);
        Assert.Equal("postConsol", Active);
        Assert.Equal(new Vector3(7, 8, 9), restored.position);
        Assert.Equal(Quaternion.Euler(10, 20, 0), Camera.main.transform.rotation);
    }

    [Fact]
    public void CheatPosBounceOffAndHomeEscapeActOnThePlayerAndAnimator()
    {
        var player = Actor(new Vector3(5, 5, 5));
        var cheat = Make<CheatPos>("cheatpos", new Vector3(1, 2, 3));
        StandIn.Press(KeyCode.C);
        Frame();
        Assert.Equal(new Vector3(5, 5, 5), player.transform.position); // C alone does nothing
        StandIn.Release(KeyCode.C);
        // With Home held, pressing C moves the player to the cheat's position.
        StandIn.Press(KeyCode.Home);
        Frame();
        StandIn.Press(KeyCode.C);
        Frame();
        Assert.Equal(cheat.transform.position, player.transform.position);

        var wall = Make<BounceOff>("wall");
        var hit = new Collision { collider = player, contacts = new[] { new ContactPoint { normal = Vector3.right } } };
        // A contact normal of +x sends the player away at -x with speed 1, while a crate's hit
        // leaves the player's velocity unchanged.
        wall.SendMessage("OnCollisionEnter", hit);
        Assert.Equal(Vector3.left, player.attachedRigidbody.velocity);
        player.attachedRigidbody.velocity = Vector3.zero;
        wall.SendMessage("OnCollisionEnter", new Collision { collider = Make<BoxCollider>("crate"), contacts = hit.contacts });
        Assert.Equal(Vector3.zero, player.attachedRigidbody.velocity);

        var home = Make<HomeEscape>("home");
        home.Anim = Add<Animator>(home);
        // SetPlace writes its argument into the animator's Place parameter.
        home.SetPlace(2);
        Assert.Equal(2, home.Anim.parameters[Animator.StringToHash("Place")]);
    }
}

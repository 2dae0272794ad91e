/*
 * Drives the ball levels through the shared GameTest helpers: each test builds its objects in
 * code, advances time with StandIn, and then asserts on public component state. The first test
 * registers two ball levels plus kimmok_shared and follows a win through fade-out, unload and the
 * next level. The second checks OrigoKimmokkerer's key handling on a hand-built origo and ball.
 * The third sends collision messages to wall reporters and reads the RotOnHit level's rotation.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>J14: the ball levels (kimmoklevelN with kimmok_shared).</summary>
public class GameBallTests : GameTest
{
    [Fact]
    public void BallInWinTriggerFadesOutUnloadsAndLoadsTheNextLevel()
    {
        // RegisterBallLevel sets the fixture's ball and win fields whenever a level's scene is
        // built, so here they belong to kimmoklevel0, which is loaded below.
        RegisterBallLevel("kimmoklevel0");
        RegisterBallLevel("kimmoklevel1");
        RegisterShared();
        Load("kimmoklevel0");
        StandIn.Run(0.1f);

        Enter(win, ball);
        // Timing traced: 1 s after the win the fader is about half faded and level 0 is still
        // loaded. By 2.2 s level 0 is gone, and by 2.8 s level 1 is loaded with levelIndex 1. 2.2
        // s later the fader is back near zero.
        StandIn.Run(1f);
        Assert.Equal(0.5f, handler.allFader.alpha, 1);
        Assert.True(Loaded("kimmoklevel0"));
        StandIn.Run(1.2f);
        Assert.False(Loaded("kimmoklevel0"));
        StandIn.Run(0.6f);
        Assert.True(Loaded("kimmoklevel1"));
        Assert.Equal(1, handler.levelIndex);
        StandIn.Run(2.2f);
        Assert.True(handler.allFader.alpha < 0.001f);
        // Checks that the handler is not duplicated when the next level loads alongside it.
        Assert.Single(Object.FindObjectsOfType<KimmokkererPersistentHandler>());
        Assert.True(levelcam.enabled);
    }

    [Fact]
    public void SpaceLaunchesFromOrigoOrReturnsEscapeResetsAndBSlowsUntilWon()
    {
        var k = Make<OrigoKimmokkerer>("origo");
        k.origo = Make<Transform>("origoPoint", new Vector3(1, 2, 3));
        // Euler(0, 0, -90) turns the origo's up axis onto world +x, so the expected first launch
        // velocity (5, 0, 0) is 5 times that rotated axis.
        k.origo.rotation = Quaternion.Euler(0, 0, -90);
        k.ball = Add<Rigidbody>(Make<SphereCollider>("ball"));
        k.ball.position = new Vector3(9, 9, 9);
        k.ball.velocity = Vector3.up;
        // Within the first 0.1 s the ball is snapped to the origo and stopped, whatever position
        // and velocity it was given.
        StandIn.Run(0.1f);
        Assert.Equal(k.origo.position, k.ball.position);
        Assert.Equal(Vector3.zero, k.ball.velocity);

        Tap(KeyCode.Space);
        Assert.True(Vector3.Distance(new Vector3(5, 0, 0), k.ball.velocity) < 1e-4f);
        // With the ball moved off the origo, Space returns it there and the ball still ends with a
        // speed of about 5. Escape also returns it, but leaves it at rest.
        k.ball.position = new Vector3(4, 2, 3);
        Tap(KeyCode.Space);
        Assert.Equal(k.origo.position, k.ball.position);
        Assert.True(k.ball.velocity.magnitude > 4.99f);
        k.ball.position = new Vector3(4, 2, 3);
        Tap(KeyCode.Escape);
        Assert.Equal(k.origo.position, k.ball.position);
        Assert.Equal(Vector3.zero, k.ball.velocity);

        // While B is held, timeScale is 0.1, and releasing B restores 1. Once haveWon is set, a
        // held B no longer slows time and Space leaves the ball where it is.
        StandIn.Press(KeyCode.B);
        Frame();
        Assert.Equal(0.1f, Time.timeScale);
        StandIn.Release(KeyCode.B);
        Frame();
        Assert.Equal(1f, Time.timeScale);
        k.haveWon = true;
        StandIn.Press(KeyCode.B);
        k.ball.position = new Vector3(4, 2, 3);
        Tap(KeyCode.Space);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(new Vector3(4, 2, 3), k.ball.position);
    }

    [Fact]
    public void BallHitsTurnTheLevelNinetyDegreesOneTurnAtATime()
    {
        var level = Make<RotOnHit>("level");
        level.rotCurv = AnimationCurve.EaseInOut(0, 0, 1, 1);
        // Hits reach the level through the OnHitReporter on each wall. The rock hit below leaves
        // the rotation unchanged after 0.5 s.
        var right = Add<OnHitReporter>(Make<BoxCollider>("rightWall"));
        var left = Add<OnHitReporter>(Make<BoxCollider>("leftWall"));
        level.rotRightFroms = new List<OnHitReporter> { right };
        level.rotLeftFroms = new List<OnHitReporter> { left };
        var ball = new Collision { collider = Make<SphereCollider>("ball") };
        Frame();

        right.SendMessage("OnCollisionEnter", new Collision { collider = Make<SphereCollider>("rock") });
        StandIn.Run(0.5f);
        Assert.Equal(Quaternion.identity, level.transform.rotation);
        right.SendMessage("OnCollisionEnter", ball);
        // While a turn runs, the other wall's collider is disabled. After 0.4 s the level sits at
        // -90° about z and both colliders are enabled again.
        Assert.False(left.GetComponent<Collider>().enabled);
        left.SendMessage("OnCollisionEnter", ball); // dropped: already turning
        StandIn.Run(0.4f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, -90), level.transform.rotation) < 0.01f);
        Assert.True(left.GetComponent<Collider>().enabled && right.GetComponent<Collider>().enabled);
        // Two left hits, each given 0.4 s to finish, add +90° twice: from -90° through 0° to +90°.
        for (int i = 0; i < 2; i++)
        {
            left.SendMessage("OnCollisionEnter", ball);
            StandIn.Run(0.4f);
        }
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, 90), level.transform.rotation) < 0.01f);
    }
}

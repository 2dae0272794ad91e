/*
 * Tests the small per-object helpers. One test builds one of each, moves them, and checks them all
 * after a 1.5 s run made of 0.25 s frames. The other tests check where CameraMode places a camera
 * between two hands and how SimplePropSpawner lays out its props.
 */
using UnityEngine;
using Xunit;

/// <summary>J15: the motion and look helpers the scenes put on their objects.</summary>
public class GameHelpersTests : GameTest
{
    /// <summary>
    /// A tolerance of 1e-3 absorbs float error from rotations and physics steps.
    /// </summary>
    static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 1e-3f;

    [Fact]
    public void HelpersFollowSpinPinWireTileAndSetTheLook()
    {
        var cam = MainCam();
        // The setter is made inactive so its shader can be set first; the final check expects that
        // shader as the main camera's replacementShader.
        var setter = Make<TrySetMainCamBlackAndWhite>("bwSetter", default, false);
        setter.blackWhiteShader = new Shader();
        setter.gameObject.SetActive(true);
        var panel = Add<VisibleOnMobile>(Make<CanvasGroup>("mobileControls"));
        var train = Make<Transform>("train");
        var carriage = Add<CarriageRotEtc>(Add<Rigidbody>(Make<Transform>("carriage")));
        carriage.transform.parent = train;
        // The carriage sits 2 units along the train's local x. After the train moves to (10, 0, 0)
        // and turns 90° about y, local +x points to world -z, which gives (10, 0, -2); the
        // carriage's own rotation is expected to stay identity.
        carriage.transform.localPosition = new Vector3(2, 0, 0);
        var follower = Add<FollowByPhysics>(Add<Rigidbody>(Make<Transform>("follower")));
        follower.targ = Make<Transform>("target", new Vector3(1, 2, 3));
        var pinned = Make<ForceKeepRot>("pinned");
        // The pinned object starts at 30° about y. After it is forced to identity it returns to
        // 30°, so ForceKeepRot keeps the rotation it started with.
        pinned.transform.rotation = Quaternion.Euler(0, 30, 0);
        var spinner = Make<SteadyRotator>("spinner");
        // 90°/s about y over 0.25 + 1 + 0.25 = 1.5 s gives the asserted 135°.
        spinner.speed = new Vector3(0, 90, 0);
        var wire = Make<WireLeaver>("wire");
        wire.linerend = Add<LineRenderer>(wire);
        wire.isWirin = true;
        var tiled = Add<ScaleTilingByScale>(Make<MeshRenderer>("floor"));
        // Scales of 8 and 12 on x and z give a texture scale of (2, 3), which is each scale
        // divided by 4.
        tiled.transform.localScale = new Vector3(8, 1, 12);
        StandIn.Frame(0.25f);

        train.position = new Vector3(10, 0, 0);
        train.rotation = Quaternion.Euler(0, 90, 0);
        follower.targ.rotation = Quaternion.Euler(0, 45, 0);
        pinned.transform.rotation = Quaternion.identity;
        wire.transform.position = new Vector3(0.5f, 0, 0);
        StandIn.Run(1f, 0.25f);
        // A final 0.02 step along x follows, and the one line point asserted is (0.5, 0.02, 0).
        wire.transform.position = new Vector3(0.52f, 0, 0);
        StandIn.Frame(0.25f);

        Assert.True(Near(new Vector3(10, 0, -2), carriage.transform.position));
        Assert.Equal(Quaternion.identity, carriage.transform.rotation);
        Assert.Equal(follower.targ.position, follower.transform.position);
        Assert.Equal(follower.targ.rotation, follower.transform.rotation);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 30, 0), pinned.transform.rotation) < 0.01f);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 135, 0), spinner.transform.rotation) < 0.01f);
        Assert.Equal(new[] { new Vector3(0.5f, 0.02f, 0) }, wire.linerend.positions);
        Assert.Equal(new Vector2(2, 3), tiled.GetComponent<Renderer>().material.mainTextureScale);
        Assert.Same(setter.blackWhiteShader, cam.replacementShader);
        // The mobile panel is expected to end with alpha 0.
        Assert.Equal(0f, panel.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void CameraModePlacesTheCameraFacingAcrossTheHandsWhenTheyAreNear()
    {
        var body = Make<CameraMode>("body");
        body.leftHand = Make<Transform>("left", new Vector3(-1, 0, 1));
        body.rightHand = Make<Transform>("right", new Vector3(1, 0, 1));
        body.camera = Make<Transform>("cam");
        // Hands at (-1, 0, 1) and (1, 0, 1) have their midpoint at (0, 0, 1). The camera lands one
        // unit further along +z, at (0, 0, 2), facing +z.
        Frame();
        Assert.True(Near(new Vector3(0, 0, 2), body.camera.position));
        Assert.True(Near(Vector3.forward, body.camera.forward));

        body.leftHand.position += new Vector3(20, 0, 0);
        body.rightHand.position += new Vector3(20, 0, 0);
        // With both hands 20 units away, the camera is left where it was.
        Frame();
        Assert.True(Near(new Vector3(0, 0, 2), body.camera.position));
    }

    [Fact]
    public void PropSpawnerLaysPropsAlongZOutsideTheMiddleBand()
    {
        var spawner = Make<SimplePropSpawner>("spawner");
        spawner.prop = Make<Transform>("tree").gameObject;
        spawner.spawnCount = 10;
        spawner.paddingBetween = 2;
        (spawner.minX, spawner.maxX, spawner.middleWidth) = (-5, 5, 2);
        (spawner.scaleMin, spawner.scaleMax) = (1, 3);
        // After two spawns the spawner has two children and the test reads the second, so each
        // call adds a new parent holding spawnCount props.
        spawner.SendMessage("SpawnProps");
        spawner.SendMessage("SpawnProps");

        Assert.Equal(2, spawner.transform.childCount);
        var parent = spawner.transform.GetChild(1);
        Assert.Equal(10, parent.childCount);
        for (int i = 0; i < 10; i++)
        {
            var p = parent.GetChild(i);
            // Prop i sits at z = i * paddingBetween (0, 2, ..., 18), with |x| between middleWidth
            // 2 and maxX 5 and a scale between 1 and 3.
            Assert.Equal(i * 2f, p.localPosition.z, 4);
            Assert.InRange(Mathf.Abs(p.localPosition.x), 2f, 5f);
            Assert.InRange(p.localScale.x, 1f, 3f);
        }
    }
}

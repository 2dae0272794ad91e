using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part for the game scenes. Each test is a fresh play session (the scripts' statics at
/// their start values); an exception a script logs fails it.
/// </summary>
public abstract class GameTest : StandInTest, IDisposable
{
    readonly List<string> exceptions = new List<string>();

    void OnLog(string message, string stackTrace, LogType type) { if (type == LogType.Exception) exceptions.Add(message); }

    void IDisposable.Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Dispose();
        Xunit.Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    protected GameTest()
    {
        Application.logMessageReceived += OnLog;
        typeof(BennetFoddyTrigg).GetField("lastTrigged", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -100f);
        ExtraGuffSceneLoader.skipextra1 = false;
        BootSequence.lastFailed = false;
        FadeCanvas.instance = null;
        SetPosRotFromLastMapHack.rememberedPos = Vector3.zero;
    }

    /// <summary>A new object holding a T; an inactive one waits for its fields before OnEnable.</summary>
    protected static T Make<T>(string name, Vector3 at = default, bool active = true) where T : Component
    {
        var go = new GameObject(name);
        go.transform.position = at;
        go.SetActive(active);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    protected static T Add<T>(Component c) where T : Component => c.gameObject.AddComponent<T>();

    protected static Camera MainCam()
    {
        var cam = Make<Camera>("Main Camera");
        cam.tag = "MainCamera";
        return cam;
    }

    protected static Collider Actor(Vector3 at = default)
    {
        var c = Make<BoxCollider>("Player", at);
        Add<Rigidbody>(c);
        Add<ActorController>(c);
        return c;
    }

    /// <summary>Loads a registered scene alone and runs the frame its objects start in.</summary>
    protected static void Load(string scene) { SceneManager.LoadScene(scene); Frame(2); }

    protected static void Frame(int count = 1) { for (int i = 0; i < count; i++) StandIn.Frame(); }

    protected static string Active => SceneManager.GetActiveScene().name;
    protected static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;
    protected static void Enter(Component trigger, Collider other) => trigger.SendMessage("OnTriggerEnter", other);
    protected static void Exit(Component trigger, Collider other) => trigger.SendMessage("OnTriggerExit", other);

    /// <summary>Key down in one frame, up in the next.</summary>
    protected static void Tap(KeyCode key)
    {
        StandIn.Press(key);
        Frame();
        StandIn.Release(key);
        Frame();
    }

    protected KimmokkererPersistentHandler handler;
    protected Camera levelcam;
    protected WinTrigger win;
    protected Collider ball;

    /// <summary>kimmok_shared; a ball level is origo, ball, WinTrigger and the kimmok_shared loader.</summary>
    protected void RegisterShared() => StandIn.RegisterScene("kimmok_shared", () =>
    {
        handler = Make<KimmokkererPersistentHandler>("handler");
        handler.allFader = Make<CanvasGroup>("fader");
        handler.haveWonMarker = new GameObject("haveWonMarker");
        levelcam = Make<Camera>("levelcam");
        Add<DisableCamUntilRTIfNeeded>(levelcam);
    });

    protected void RegisterBallLevel(string name) => StandIn.RegisterScene(name, () =>
    {
        var origo = Make<OrigoKimmokkerer>("origo");
        origo.origo = origo.transform;
        ball = Make<SphereCollider>("ball");
        origo.ball = Add<Rigidbody>(ball);
        ball.transform.parent = origo.transform;
        win = Make<WinTrigger>("win");
        Make<PersistentSceneLoader>("loader");
    });

    /// <summary>A prefab under a Resources folder.</summary>
    protected static T Prefab<T>(string path, T root) where T : Component
    {
        StandIn.RegisterResource(path, root.gameObject);
        return root;
    }
}

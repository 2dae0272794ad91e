/*
 * Exercises the MiviRix debug tools. It covers the cheat console's run, completion and toggle, and
 * the debug log panel's buffering, highlighting, counting and key toggle. It also covers filtered
 * logging, physics-event logging, and the settings panel that makes rows from an ISettingsClass's
 * fields and methods. Mivi builds root objects inactive with their children under them, so fields
 * can be set before Awake runs when the root is activated. Consoles relies on this to wire both
 * panels before activating them and running one frame. Mivi.Logs gathers Unity log messages that
 * several assertions search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiviRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Builds objects as a scene holds them: a root starts inactive, so fields are set before Awake.</summary>
static class Mivi
{
    public static GameObject Go(string name, Transform parent = null, bool rect = false)
    {
        var go = new GameObject(name);
        if (rect) go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        else go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Children get a RectTransform so UI components sit under UI parents; the name defaults to the
    /// component type's name.
    /// </summary>
    public static T Add<T>(GameObject parent, string name = null) where T : Component =>
        Go(name ?? typeof(T).Name, parent.transform, true).AddComponent<T>();

    public static List<string> Logs()
    {
        var logs = new List<string>();
        // Each entry is the LogType followed by the message, for example "Error: bad".
        Application.logMessageReceived += (m, s, t) => logs.Add(t + ": " + m);
        return logs;
    }

    /// <summary>
    /// Press, frame, release, frame: the key is down for exactly one frame and is up again before
    /// the caller goes on.
    /// </summary>
    public static void Tap(KeyCode key)
    {
        StandIn.Press(key);
        StandIn.Frame();
        StandIn.Release(key);
        StandIn.Frame();
    }
}

public class MiviRixConsoleTests : StandInTest
{
    (CheatInput, CustomDebugLog) Consoles()
    {
        // An EventSystem is needed for the InputField to take focus.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var cheat = Mivi.Go("console").AddComponent<CheatInput>();
        cheat.input = Mivi.Add<InputField>(cheat.gameObject);
        cheat.result = Mivi.Add<Text>(cheat.gameObject);
        var log = Mivi.Go("log").AddComponent<CustomDebugLog>();
        log.gameObject.AddComponent<UnityLogToCustomDebugLog>();
        log.logText = Mivi.Add<Text>(log.gameObject);
        log.dynamic = Mivi.Add<Text>(log.gameObject);
        log.biggerDynamic = Mivi.Add<Text>(log.gameObject);
        (log.toggleWithKey, log.toggleKey) = (true, KeyCode.F12);
        cheat.gameObject.SetActive(true);
        log.gameObject.SetActive(true);
        StandIn.Frame();
        return (cheat, log);
    }

    [Fact]
    public void CheatConsoleRunsCompletesAndToggles()
    {
        var (cheat, log) = Consoles();
        // After its first frame the cheat console is hidden; ToggleActive shows it and focuses its
        // input.
        Assert.False(cheat.gameObject.activeSelf);
        CurrentCheatInput.ToggleActive();
        Assert.True(cheat.input.isFocused);
        int god = 0;
        string said = null;
        CurrentCheatInput.AddCheat("GodMode", () => god++);
        CurrentCheatInput.AddCheat("GoTo", () => { });
        CurrentCheatInput.AddReturningCheat("Say", s => said = s);
        (string, string) Type(string text) { cheat.input.text = text; cheat.SendMessage("Run"); return (cheat.input.text, cheat.result.text); }
        // Running SAY first leaves said at "say", which the next assertion expects.
        Type("SAY");
        Assert.Equal((("GODMODE", "OK!"), 1, "say"), (Type("GODMODE"), god, said));
        // An exact match in any case runs the cheat and shows the text upper-cased with OK!. A
        // prefix with one match completes to the lower-case name. G matches both GodMode and GoTo,
        // so it completes only to their shared "go" with Partial. An inner fragment such as dmo
        // also completes, with Partial. No match leaves the text with NotFound.
        Assert.Equal(("godmode", "Completed"), Type("GOD"));
        Assert.Equal(("go", "Partial"), Type("G"));
        Assert.Equal(("godmode", "Partial"), Type("dmo"));
        Assert.Equal(("xyz", "NotFound"), Type("xyz"));
        // toggledebugconsoles is never registered here, yet it hides the cheat console and the log
        // panel together.
        Type("toggledebugconsoles");
        Assert.False(cheat.gameObject.activeSelf || log.gameObject.activeSelf);
    }

    [Fact]
    public void DebugLogPanelBuffersHighlightsCountsAndToggles()
    {
        // Logged before any panel exists, early is kept and appears after the header once the
        // panel starts.
        CurrentCustomLog.Log("early");
        var (_, log) = Consoles();
        CurrentCustomLog.Log("hello");
        Assert.Matches("^\nTime stamp: \\d+, caller log .* start\n.*Fixed update\nearly\nhello\n$", log.logText.text);
        CurrentCustomLog.LogDynamic("fps", 60);
        // A new dynamic value is shown yellow; after 1.1 s the same value, logged again, is shown
        // without color.
        Assert.Equal("\n<color=yellow>fps\t60</color>", log.dynamic.text);
        StandIn.Run(1.1f);
        CurrentCustomLog.LogDynamic("fps", 60);
        Assert.Equal("\nfps\t60", log.dynamic.text);

        Debug.LogWarning("careful");
        Debug.LogError("bad");
        Debug.LogError("bad");
        // In the log text, warnings are yellow and errors red, and the dynamic panel counts
        // errors: two identical ones give Error 2.
        Assert.Contains("\n<color=yellow>WARNING careful</color>\n<color=red>ERROR bad</color>\n", log.logText.text);
        Assert.Contains("<color=yellow>Error\t2</color>", log.dynamic.text);

        Mivi.Tap(KeyCode.F12);
        // The first F12 tap hides the panel and the second shows it again; both states are checked
        // together at the end.
        var hidden = !log.gameObject.activeSelf;
        Mivi.Tap(KeyCode.F12);
        Assert.True(hidden && log.gameObject.activeSelf);
    }

    [Fact]
    public void LogFilteredAndPhysicsEventLogging()
    {
        var logs = Mivi.Logs();
        LogFiltered.Log("spam");
        LogFiltered.LogError("spam");
        DebugLoggedSpam.instance.letAllThrough = true;
        LogFiltered.LogError("spam");
        // Three calls leave only two entries; since the LogError after letAllThrough gets through,
        // the first spam LogError is the one dropped.
        Assert.Equal(new[] { "Log: spam", "Error: spam" }, logs);

        var events = new GameObject("body").AddComponent<DebugLogPhysicsEvents>();
        var go = events.gameObject;
        var (wall, floor) = (new GameObject("wall").AddComponent<BoxCollider>(), new GameObject("floor").AddComponent<BoxCollider>());
        go.SendMessage("OnTriggerEnter", wall);
        go.SendMessage("OnTriggerEnter", floor);
        go.SendMessage("OnCollisionEnter", new Collision { collider = wall });
        // Two triggers and one collision touch two colliders, and the list ends with one entry per
        // collider, floor then wall.
        Assert.Equal(new object[] { floor, wall }, events.lastHitColliders.Select(h => h.col));
    }

    /// <summary>
    /// The range attribute makes miviSpeed a 10 to 20 slider row, and the method attribute makes
    /// Flip a button row that shows the string it returns.
    /// </summary>
    class Tuning : ISettingsClass
    {
        [SettingRange(10, 20, "Speed")] public float miviSpeed = 15;
        public bool on;
        [SettingMethod("Flip")] public string Flip() => (on = !on) ? "on" : "off";
    }

    /// <summary>
    /// A SettingMethod returning int rather than string; registering it is expected to throw.
    /// </summary>
    class BadSettings : ISettingsClass
    {
        [SettingMethod("Bad")] public int Bad() => 1;
    }

    static Setting Row(GenericSettingsPanel panel, string name) => panel.clones.Single(c => c.mySetting.name == name);

    [Fact]
    public void SettingsPanelAdjustsClassSavesResetsAndClears()
    {
        var panel = Mivi.Go("settings").AddComponent<GenericSettingsPanel>();
        panel.transform.localScale = Vector3.one * 0.5f; // a scaled canvas: rows keep the template's size
        panel.createStandardButtons = true;
        var row = panel.settingTemplate = Mivi.Add<Setting>(panel.gameObject, "row");
        row.text = Mivi.Add<Text>(row.gameObject);
        row.button = Mivi.Add<Button>(row.gameObject);
        row.buttonText = Mivi.Add<Text>(row.button.gameObject);
        row.slider = Mivi.Add<Slider>(row.gameObject);
        panel.RemoveSettings();
        panel.gameObject.SetActive(true);
        StandIn.Release(KeyCode.F10);
        StandIn.Frame(); // F10 up as the panel starts: its key handler must not run while being made
        // The stored value is a slider fraction: 10 + 0.25 × (20 − 10) gives the 12.5 the row
        // shows.
        PlayerPrefs.SetFloat("miviSpeed", 0.25f);
        var tuning = new Tuning();
        GenericSettingsPanel.MakeClassAdjustableFromSettings(tuning);
        Assert.ThrowsAny<Exception>(() => GenericSettingsPanel.MakeClassAdjustableFromSettings(new BadSettings()));
        Mivi.Tap(KeyCode.F10);
        // F10 opens the panel with five rows: the two settings and the three standard buttons
        // Tallenna, Peruuta muutokset and Tehdas asetukset.
        Assert.Equal((true, 5, 1), (panel.gameObject.activeSelf, panel.clones.Count, GameObject.FindObjectsOfType<VelriTo.ActionTaskHandler>().Length));
        var speed = Row(panel, "miviSpeed");
        Assert.Equal((0.25f, "miviSpeed: 12.5"), (speed.slider.value, speed.text.text));
        Assert.Equal(row.transform.localScale, speed.transform.localScale);
        speed.slider.value = 1;
        speed.SendMessage("SliderChange");
        // A slider at 1 maps to 20, which is written straight into the class field.
        Assert.Equal(("miviSpeed: 20", 20f), (speed.text.text, tuning.miviSpeed));
        var flip = Row(panel, "Flip");
        flip.SendMessage("OnToggle");
        Assert.Equal(("Flip", "on", true), (flip.buttonText.text, flip.text.text, tuning.on));
        StandIn.Run(2.1f);
        // The text shown from the method's result clears after about two seconds.
        Assert.Equal("", flip.text.text);

        Row(panel, "Tallenna").SendMessage("OnToggle");
        // Tallenna stores the slider fraction under the field's name and the list of saved names
        // as "miviSpeed;".
        Assert.Equal((1f, "miviSpeed;"), (PlayerPrefs.GetFloat("miviSpeed"), PlayerPrefs.GetString("genericSettingsPanelSettings")));
        Row(panel, "Peruuta muutokset").SendMessage("OnToggle");
        // Peruuta muutokset brings back 0.25, the value from when the class was made adjustable,
        // not the 1 just saved.
        Assert.Equal((0.25f, 12.5f), (speed.slider.value, tuning.miviSpeed));
        Row(panel, "Tehdas asetukset").SendMessage("OnToggle");
        // Tehdas asetukset deletes the stored key.
        Assert.False(PlayerPrefs.HasKey("miviSpeed"));
        speed.slider.value = 1;
        speed.SendMessage("SliderChange");
        Mivi.Tap(KeyCode.F10);
        // Closing keeps the slider's value in the class.
        Assert.Equal((false, 20f), (panel.gameObject.activeSelf, tuning.miviSpeed));
    }
}

/*
 * Builds a settings panel from a static list of GenericSetting entries, each shown as a slider or
 * a toggle button cloned from settingTemplate. Settings can be added before any panel exists;
 * AddSetting applies a saved PlayerPrefs value at once and redraws the current instance. Refresh
 * rebuilds all clones from the list, and a key release shows or hides the panel and redraws it.
 * Slider values persist as PlayerPrefs floats named by setting name, with a ';'-joined name list
 * under one key so ClearPrefs can delete them. MakeClassAdjustableFromSettings turns attributed
 * fields and methods into settings via reflection.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Reflection;
using System.Text;
using VelriTo;

public class GenericSettingsPanel : MonoBehaviour
{
    public List<Setting> clones = new List<Setting>();
    public static GenericSettingsPanel instance;
    /// <summary>
    /// Static, so entries outlive panels and are shared by every instance; clones are this panel's
    /// own rows.
    /// </summary>
    static List<GenericSetting> genericSettings = new List<GenericSetting>();
    public Text settingLabel;
    public Setting settingTemplate;
    public bool autoSaveToPlayerPref;
    public bool createStandardButtons;

    public bool useKeyToggle = true;
    VelriTo.ActionTaskHandler keyLogger;
    public KeyCode key = KeyCode.F10;
    public bool closeOnStart = true;
    void Awake()
    {
        instance = this;
    }
    private void Start()
    {
        if (createStandardButtons)
        {
            // Each call redraws because instance was set in Awake; the handlers are this panel's
            // methods, which is how OnDestroy finds these entries.
            AddSetting(new GenericSetting("Tehdas asetukset", ClearPrefs), true);
            AddSetting(new GenericSetting("Peruuta muutokset", ResetSettings), true);
            AddSetting(new GenericSetting("Tallenna", SaveSettings), true);
        }
        Refresh();
        if (closeOnStart)
        {
            gameObject.SetActive(false);
        }
        CheckKeyLogger();
    }
    public void RemoveSettings()
    {
        genericSettings.Clear();
    }
    void CheckKeyLogger()
    {
        // The handle is kept so the key toggle is registered once, although Refresh calls this on
        // every rebuild.
        if (keyLogger == null && useKeyToggle)
        {
            Debug.Log("olen täällä");
            keyLogger = VelriTo.InvokeAction.Invoke(delegate { return Input.GetKeyUp(key); },
                delegate
                {
                    gameObject.SetActive(!gameObject.activeSelf);
                    Refresh();
                    Debug.Log("toimin");
                }, true, true);
        }
    }
    public string SaveSettings()
    {
        StringBuilder savedSettings = new StringBuilder();
        foreach (var genericSetting in genericSettings)
        {
            // Only sliders are saved, since toggles hold no value; each is read from the clone
            // whose mySetting is this entry.
            if (genericSetting.onSettingChange != null)
            {
                Slider slider = clones.Find(x => x.mySetting == genericSetting).slider;
                PlayerPrefs.SetFloat(genericSetting.name, slider.value);
                savedSettings.Append(genericSetting.name);
                savedSettings.Append(";");
                Debug.Log("tallennettiin " + genericSetting.name);
            }
        }
        // The list ends with ';', e.g. "a;b;", and is replaced on each save; ClearPrefs splits it.
        PlayerPrefs.SetString("genericSettingsPanelSettings", savedSettings.ToString());
        return "tallennettu";
    }
    public void Refresh()
    {
        CheckKeyLogger();
        clones.DestroyGameObjectsAndClear();
        // The template is active only while cloning, so clones are made from an active template
        // while it stays hidden.
        settingTemplate.gameObject.SetActive(true);
        foreach (GenericSetting genericSetting in genericSettings)
        {
            var clone = RandomUtils.DoTheStandardCloningThing(settingTemplate, clones, settingTemplate.transform.parent, true);
            clone.SetUp(genericSetting);
        }
        settingTemplate.gameObject.SetActive(false);
    }
    private void OnDisable()
    {
        if (autoSaveToPlayerPref)
        {
            SaveSettings();
        }
        foreach (Setting setting in clones)
        {
            // Storing current values as startValue makes ResetSettings return to the values from
            // when the panel was last closed.
            setting.mySetting.startValue = setting.slider.value;
        }
    }
    private void OnDestroy()
    {
        if (autoSaveToPlayerPref)
        {
            SaveSettings();
        }
        // This panel's standard buttons go with it.
        genericSettings.RemoveAll(x => x.onToggle?.Target == (object)this);
    }
    [ContextMenu("clear prefs")]
    public string ClearPrefs()
    {
        // Deletes the stored floats but leaves live sliders and startValue unchanged.
        string allSettingsRaw = PlayerPrefs.GetString("genericSettingsPanelSettings");
        string[] splittedSettingNames = allSettingsRaw.Split(';');
        foreach (string settingName in splittedSettingNames)
        {
            if (PlayerPrefs.HasKey(settingName))
            {
                PlayerPrefs.DeleteKey(settingName);
            }
            else
            {
                Debug.Log("no saved settings for " + settingName);
            }
        }
        return "tyhjennetty";
    }
    public string ResetSettings()
    {
        foreach (Setting setting in clones)
        {
            // Toggle clones also get a slider value, but SliderChange does nothing for them since
            // they have no onSettingChange.
            setting.slider.value = setting.mySetting.startValue;
            setting.SliderChange();
        }

        return "muutokset peruttu";
    }
    public static void AddSetting(GenericSetting s, bool redraw = true)
    {
        // A stored value goes through the callback before the entry is listed, so the target
        // updates even with no panel shown; toggles are never restored.
        if (PlayerPrefs.HasKey(s.name) && s.onSettingChange != null)
        {
            Debug.Log("löyty asetus " + s.name);
            float val = PlayerPrefs.GetFloat(s.name);
            s.onSettingChange(val);
            s.startValue = val;
        }
        genericSettings.Add(s);
        if (instance != null)
        {
            if (redraw)
                instance.Refresh();
        }
    }

    public static void AddSettings(bool doNotRedraw = false, params GenericSetting[] s)
    {
        foreach (var item in s)
        {
            // Redraws once, on the last item, unless doNotRedraw is set, in which case nothing
            // redraws.
            AddSetting(item, doNotRedraw ? false : item == s.Last());
        }
    }
    public static void MakeClassAdjustableFromSettings<T>(T adjustable) where T : ISettingsClass
    {
        Type type = adjustable.GetType();
        FieldInfo[] fields = type.GetFields();
        MethodInfo[] methods = type.GetMethods();
        List<GenericSetting> genericSettingsToAdd = new List<GenericSetting>();
        List<string> methodNames = new List<string>();
        foreach (MethodInfo methodInfo in methods)
        {
            object[] settingMethods = methodInfo.GetCustomAttributes(typeof(SettingMethod), false);
            if (settingMethods.Length > 0)
            {
                // Checked while scanning, so one bad method throws before any setting of the class
                // is added. Parameters are not checked; methods are invoked with none.
                if (methodInfo.ReturnType != typeof(string))
                {
                    throw new Exception("generic setting panel methods must return string output. I.E \"on / off\" type of  thing. also no parameters");
                }
                methodNames.Add(methodInfo.Name);
                genericSettingsToAdd.Add(new GenericSetting((settingMethods[0] as SettingMethod).name, () =>
                {

                    string returnString = methodInfo.Invoke(adjustable, null) as string;
                    Debug.Log(methodInfo.Name);

                    return returnString;

                }));
            }
        }
        foreach (var field in fields)
        {
            object[] settings = field.GetCustomAttributes(typeof(SettingRange), false);

            if (settings.Length > 0)
            {
                var attribute = settings[0] as SettingRange;
                // The slider maps 0..1 onto minAmount..maxAmount: with 0..10, a value of 0.5 sets
                // the field to 5, and a current value of 2.5 starts the slider at 0.25. The
                // (float) unboxing needs a float field, and the label comes from field.Name.
                genericSettingsToAdd.Add(new GenericSetting(field.Name,
                    (float x) =>
                    {
                        field.SetValue(adjustable, Mathf.Lerp(attribute.minAmount, attribute.maxAmount, x));
                        return field.GetValue(adjustable).ToString();
                    }, Mathf.InverseLerp(attribute.minAmount, attribute.maxAmount, (float)field.GetValue(adjustable))));
            }
        }
        // doNotRedraw is true, so these entries appear only on the next Refresh, e.g. when the key
        // opens the panel.
        GenericSettingsPanel.AddSettings(true, genericSettingsToAdd.ToArray());
    }
}
[AttributeUsage(AttributeTargets.Field)]
public class SettingRange : System.Attribute
{
    public float maxAmount;
    public float minAmount;
    public string settingName;
    public SettingRange(float minAmount, float maxAmount, string settingName)
    {
        this.minAmount = minAmount;
        this.maxAmount = maxAmount;
        this.settingName = settingName;
    }
}
/// <summary>
/// LIKE THIS-> 
/// 	[SettingMethod("Lasermaski päälle / pois")]
///     public string ToggleVertexShowDots()
///     {
///         showDots = !showDots;
///         return showDots ? "Päälle" : "Pois";
///     }
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class SettingMethod : System.Attribute
{
    public string name;
    public SettingMethod(string name)
    {
        this.name = name;
    }
}
/// <summary>
/// Built with onSettingChange and startValue it shows as a slider, with onToggle as a button;
/// Setting.SetUp checks onToggle first.
/// </summary>
public class GenericSetting
{
    public Func<float, string> onSettingChange;
    public Func<string> onToggle;
    public string name;
    public Action onSetUp;
    public float startValue;

    public GenericSetting(string name, Func<float, string> onSettingChange, float startVal)
    {
        this.name = name;
        this.onSettingChange = onSettingChange;
        this.startValue = startVal;
    }
    public GenericSetting(string name, Func<string> onToggle)
    {
        this.name = name;
        this.onToggle = onToggle;
    }
}

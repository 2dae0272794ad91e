/*
 * One row of the settings panel: SetUp binds a GenericSetting and shows either its button or its
 * slider, and the label reports what the callbacks return.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Setting : MonoBehaviour
{
    public Text text;
    public Text buttonText;
    public Slider slider;
    public Button button;
    string settingName;
    Func<float, string> onSettingChange;
    Func<string> onToggle;
    public GenericSetting mySetting;

    public void SetUp(GenericSetting s)
    {
        mySetting = s;
        if (s.onToggle != null)
        {
            SetUp(s.name, s.onToggle);
        }
        else
        {
            slider.value = s.startValue;
            // The two-argument overload reads mySetting.startValue, so mySetting must be assigned
            // first, as it is above.
            SetUp(s.name, s.onSettingChange);
        }
    }
    public void SetUp(string settingName, Func<string> onToggle)
    {
        this.onToggle = onToggle;
        this.settingName = settingName;
        button.gameObject.SetActive(true);
        slider.gameObject.SetActive(false);
        buttonText.text = settingName;
        text.text = "";
    }
    public void SetUp(string settingName, Func<float, string> onSettingChange)
    {
        this.onSettingChange = onSettingChange;
        this.settingName = settingName;
        button.gameObject.SetActive(false);
        slider.gameObject.SetActive(true);
        slider.value = mySetting.startValue;
        // Running the callback applies the start value to its target and fills the label; a name
        // "speed" with a result "5" shows "speed: 5".
        SliderChange();
    }
    public void SliderChange()
    {
        if (onSettingChange != null)
        {
            text.text = settingName + ": " + onSettingChange(slider.value);
        }
    }
    public void OnToggle()
    {
        Debug.Log("click");
        text.text = onToggle();
        VelriTo.InvokeAction.Invoke(() =>
        {
            // The row may be destroyed before the deferred clear runs, for instance by a panel
            // Refresh; Unity's null check then skips it.
            if (text != null)
            {
                text.text = "";
            }
        }, 2f, false, false);
    }
}

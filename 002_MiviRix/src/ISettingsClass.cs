/// <summary>
/// A class whose SettingRange fields and SettingMethod methods the settings panel can adjust.
/// </summary>
public interface ISettingsClass
{
}

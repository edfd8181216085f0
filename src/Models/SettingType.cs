/// <summary>
/// Input kinds that select the control CreateInputControl builds for each setting.
/// </summary>
public enum SettingType
{
    Text = 0,
    Folder = 1,
    File = 2,
    Number = 3,
    Password = 4,
    Boolean = 5
}

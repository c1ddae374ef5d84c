namespace ZenreZo.Library.Enums
{
    /// <summary>
    /// Role keys of the settings pages.
    /// </summary>
    public enum SettingRoles
    {
        setting_info
    }
}

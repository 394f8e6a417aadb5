namespace Quanotra.Banking.Base.Core
{
    /// <summary>
    /// Gnome names the Linux desktop keyring; GetPlatform gives Linux.
    /// </summary>
    public enum Platforms
    {
        Unspecified,
        Windows,
        Linux,
        MacOS,
        Gnome,
    }
}

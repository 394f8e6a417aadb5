using System.Collections.Generic;

namespace Quanotra.Banking.Base.Config
{
    /// <summary>
    /// Settings a front end sends with each command: the issuer, the callback url and the paths.
    /// </summary>
    public interface IUserConfig
    {
        string Issuer { get; }
        string Url { get; }
        string DataPath { get; }
        string FilePath { get; }
        string Locale { get; }
        string SoftwareName { get; }
        string SoftwareVersion { get; }
        Dictionary<string, string> UserData { get; }
    }
}

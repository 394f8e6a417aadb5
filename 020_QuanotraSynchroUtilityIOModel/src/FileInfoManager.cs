using System.Text.RegularExpressions;

namespace Quanotra.Synchro.Utility.IO.Manager
{
    public static class FileInfoManager
    {
        /// <summary>
        /// Gives the document a long exchange file belongs to: "Pay (01-01-2024 ~ 31-12-2024).ecs"
        /// gives "Pay.salx" (.ecf .fac, .ecb .crb, .ecx .crx); any other path is returned as is.
        /// </summary>
        public static string ExtractMainFile(string exchangePath)
        {
            var match = Regex.Match(exchangePath, @"^(.*) \(\d\d-\d\d-\d{4} ~ \d\d-\d\d-\d{4}\)(\.ec[sfbx])$", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                return exchangePath;
            }

            switch (match.Groups[2].Value.ToLowerInvariant())
            {
                case ".ecs": return match.Groups[1].Value + ".salx";
                case ".ecf": return match.Groups[1].Value + ".fac";
                case ".ecb": return match.Groups[1].Value + ".crb";
                default: return match.Groups[1].Value + ".crx";
            }
        }
    }
}

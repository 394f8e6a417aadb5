/*
 * Major schema versions whose values match the tag prefixes, described by full version strings.
 */
using System.Xml.Schema;
using System.ComponentModel;

namespace Quanotra.Brirelio
{
    public enum BrirelioVersion
    {
        [Description("2.2")] V2 = 2,
        [Description("3.0")] V3 = 3,
        [Description("4.0")] V4 = 4
    }
}

/*
 * Numbers the supported Brirelio versions, each value holding its dotted version text as a
 * Description.
 */
namespace Quanotra.Brirelio
{
    public enum BrirelioVersion
    {
        [System.ComponentModel.Description("2.2")]
        V2 = 2,

        [System.ComponentModel.Description("3.0")]
        V3 = 3,

        [System.ComponentModel.Description("4.0")]
        V4 = 4
    }
}

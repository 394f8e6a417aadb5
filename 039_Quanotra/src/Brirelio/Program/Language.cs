/*
 * Declares an enum naming two languages.
 */
using System.Windows.Forms;
using Quanotra.Common.Support;
using Quanotra.Common.Utilities;

namespace Quanotra.Brirelio.Program
{
    public enum Language
    {
        /// <summary>
        /// With no explicit values, French is 0 and German is 1.
        /// </summary>
        French,
        German
    }
}

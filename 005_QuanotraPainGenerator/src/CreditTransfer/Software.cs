/*
 * Name and version of the generating program, both required and immutable. InitiatingParty writes
 * them into CtctDtls as Nm and Othr when the euro format is not chosen.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Quanotra.Common.Support.Extensions;
    using Quanotra.Pain.Generator.Tools;

    /// <summary>
    /// Name and version of the program that makes the file, written in the Swiss header.
    /// </summary>
    public sealed class Software
    {
        public Software(ExtendedSwiftString1To70 name, ExtendedSwiftString1To35 version)
        {
            // A null throws ArgumentNullException. The types limit name to 1 to 70 and version to
            // 1 to 35 extended SWIFT characters.
            ExceptionThrower.ThrowIfNull(name, "name");
            ExceptionThrower.ThrowIfNull(version, "version");

            this.name = name;
            this.version = version;
        }

        public ExtendedSwiftString1To70 Name
        {
            get
            {
                return this.name;
            }
        }

        public ExtendedSwiftString1To35 Version
        {
            get
            {
                return this.version;
            }
        }

        private readonly ExtendedSwiftString1To70 name;
        private readonly ExtendedSwiftString1To35 version;
    }
}

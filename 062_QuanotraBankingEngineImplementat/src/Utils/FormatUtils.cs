namespace Quanotra.Banking.Engine.Implementation.Utils
{
    using System.Globalization;
    using Quanotra.Banking.Base;
    using Quanotra.Banking.Base.Json;
    using Quanotra.Banking.Base.Utils;
    using Quanotra.Banking.Business.Utils;
    using Quanotra.Banking.Engine.Exceptions;
    using Quanotra.Banking.Model.File;
    using Quanotra.Banking.Model.File.Factories;

    /// <summary>
    /// This class provides helper methods for the engine to convert strings or check if they are valid.
    /// </summary>
    internal class FormatUtils
    {
        private static FormatUtils instance;

        /// <summary>
        /// Construction is private so instances come only through Instance.
        /// </summary>
        private FormatUtils() { }

        /// <summary>
        /// Verify that the passed <paramref name="iban" /> is valid.
        /// </summary>
        /// <param name="iban">The <paramref name="iban" /> number to check.</param>
        /// <exception cref="FormatException">The <paramref name="iban" /> is not valid.</exception>
        public void CheckIban(string iban)
        {
            // Validation is delegated to the IBAN utilities from the provider; this method adds
            // only the conversion of a failed check into a FormatException.
            if (!InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils().IsValid(iban))
            {
                // The error code lets callers tell an invalid IBAN apart from an invalid BVR
                // number without parsing the message. The invariant culture keeps the message text
                // the same whatever the current culture is.
                throw new FormatException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "The IBAN {0} is not valid",
                        iban
                    ),
                    FormatException.Errors.InvalidIban
                );
            }
        }

        /// <summary>
        /// Verify that the passed <paramref name="bvrNumber" /> number is valid.
        /// </summary>
        /// <param name="bvrNumber">The <paramref name="bvrNumber" /> number to check.</param>
        /// <exception cref="FormatException">The <paramref name="bvrNumber" /> number is not valid.</exception>
        public void CheckBvrNumber(string bvrNumber)
        {
            if (!InterfaceProvider.Provide<IFinanceUtilsFactory>().CreatePostalAccountUtils().IsValid(bvrNumber))
            {
                throw new FormatException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "The BVR number {0} is not valid",
                        bvrNumber
                    ),
                    FormatException.Errors.InvalidBvrNumber
                );
            }
        }

        /// <summary>
        /// Gets the canonicalize representation of the given <paramref name="iban" />
        /// </summary>
        /// <param name="iban">The <paramref name="iban" /> number.</param>
        /// <returns>The canonicalize representation of the given <paramref name="iban" />.</returns>
        public string CanonicalizeIban(string iban)
        {
            // Only the result is returned; the input is neither checked first nor rejected here,
            // so callers wanting a FormatException should call CheckIban before this.
            return InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils().Canonicalize(iban);
        }

        /// <summary>
        /// Gets the canonicalize representation of the given <paramref name="bvrNumber" />
        /// </summary>
        /// <param name="bvrNumber">The <paramref name="bvrNumber" /> number.</param>
        /// <returns>The canonicalize representation of the given <paramref name="bvrNumber" />.</returns>
        public string CanonicalizeBvrNumber(string bvrNumber)
        {
            return InterfaceProvider.Provide<IFinanceUtilsFactory>().CreatePostalAccountUtils().Canonicalize(bvrNumber);
        }

        public ISerializableFile WrapByteArray(byte[] content)
        {
            IFileFactory fileFactory = InterfaceProvider.Provide<IFileFactory>();

            // The raw bytes are first wrapped in a plain file object, and the serializable wrapper
            // is then built from that file, so content only reaches the serializable form through
            // IFileFactory.
            return InterfaceProvider.Provide<ISerializableFileFactory>().CreateFromFile(
                fileFactory.Create("", content)
            );
        }

        public byte[] UnwrapFile(string json)
        {
            // The factory is cast to IJsonSerializable to reach CreateFromJson; if the provided
            // factory does not implement that interface, the cast throws InvalidCastException
            // before any JSON is read.
            return ((IJsonSerializable<ISerializableFile>)InterfaceProvider.Provide<ISerializableFileFactory>()).CreateFromJson(json).Content;
        }

        public static FormatUtils Instance
        {
            get
            {
                // The instance is created on first access and then reused by later calls.
                if (instance is null)
                {
                    instance = new FormatUtils();
                }

                return instance;
            }
        }
    }
}

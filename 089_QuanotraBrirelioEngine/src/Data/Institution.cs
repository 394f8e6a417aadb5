/*
 * Engine-side copies of company institution data, each built by a FromModel factory that copies
 * fields from a model object into the constructor. AhvAvs and TaxAtSource extend Institution with
 * their own identifiers. LppCodeMutation reads a code and a mutation kind from the first attribute
 * of an XML element, and CredentialData holds a key and password pair exactly as given.
 */
using System;
using System.Xml.Linq;
using System.Linq;

using Quanotra.Brirelio.Model;


namespace Quanotra.Brirelio.Engine.Data
{
    /// <summary>
    /// Base for institutions, holding the id as passed in, including null.
    /// </summary>
    public class Institution
    {
        public Institution(string institutionId)
        {
            this.institutionId = institutionId;
        }


        private readonly string institutionId;

        public string InstitutionId
        {
            get { return this.institutionId; }
        }
    }

    public sealed class AhvAvs : Institution
    {
        public static AhvAvs FromModel(AhvAvsInstance source)
        {
            return new AhvAvs(source.InstitutionId, source.AkCcBranchNumber, source.AkCcCustomerNumber, source.AkCcSubNumber);
        }

        /// <summary>
        /// Branch, customer and sub numbers are kept as strings exactly as the model supplies them.
        /// </summary>
        public AhvAvs(string institutionId, string branchNumber, string customerNumber, string subNumber) : base (institutionId)
        {
            this.branchNumber = branchNumber;
            this.customerNumber = customerNumber;
            this.subNumber = subNumber;
        }

        private readonly string branchNumber;
        private readonly string customerNumber;
        private readonly string subNumber;

        public string BranchNumber
        {
            get { return this.branchNumber; }
        }

        public string CustomerNumber
        {
            get { return this.customerNumber; }
        }

        public string SubNumber
        {
            get { return this.subNumber; }
        }

    }


    public sealed class LppCodeMutation
    {
        /// <summary>
        /// Only the root's first attribute is read: its value becomes the code and its name,
        /// translated through SdAttr, selects the kind. A root without attributes yields null, so
        /// callers must handle a missing mutation.
        /// </summary>
        public static LppCodeMutation FromModel(BvgLppAssuranceCategoryCodeDiff source)
        {
            XAttribute a = source.Root.Attributes().FirstOrDefault();
            if (a != null)
            {
                SdAttribute value = a.Name.SdAttr().Value;
                return new LppCodeMutation (a.Value, ToMutationKind(value));
            }
            return null;
        }

        /// <summary>
        /// Maps each of the four recognised tags to the kind of the same name; any other tag throws
        /// NotImplementedException.
        /// </summary>
        private static LppMutationKind ToMutationKind(SdAttribute tag)
        {
            switch (tag)
            {
                case SdAttribute.AutomaticMutationPossibleFrom: return LppMutationKind.AutomaticMutationPossibleFrom;
                case SdAttribute.AutomaticMutationProcessedFrom: return LppMutationKind.AutomaticMutationProcessedFrom;
                case SdAttribute.ManualMutationRequiredFrom: return LppMutationKind.ManualMutationRequiredFrom;
                case SdAttribute.MappingFrom: return LppMutationKind.MappingFrom;
            }

            throw new System.NotImplementedException();
        }

        public LppCodeMutation(string code, LppMutationKind kind)
        {
            this.code = code;
            this.kind = kind;
        }

        private readonly string code;
        private readonly LppMutationKind kind;

        public string Code
        {
            get { return this.code; }
        }

        public LppMutationKind Kind
        {
            get { return this.kind; }
        }
    }


    public class CredentialData
    {
        /// <summary>
        /// Copies the model's key and password into a new instance without checking them.
        /// </summary>
        public static CredentialData FromModel(Credentials source)
        {
            return new CredentialData (source.Key, source.Password);
        }

        public CredentialData(string key, string password)
        {
            this.key = key;
            this.password = password;
        }

        private readonly string key;
        private readonly string password;

        public string Key
        {
            get { return this.key; }
        }

        public string Password
        {
            get { return this.password; }
        }
    }
    
    /// <summary>
    /// Unlike the tax receivers, the canton here is not nullable, so each instance names one.
    /// </summary>
    public sealed class TaxAtSource : Institution
    {
        public static TaxAtSource FromModel(TaxAtSourceInstance source)
        {
            return new TaxAtSource (source.InstitutionId, source.CantonId, source.CustomerIdentity, source.PayrollUnit);
        }
        public TaxAtSource(string institutionId, Canton canton, string customerIdentity, string payrollUnit) : base (institutionId)
        {
            this.canton = canton;
            this.customerIdentity = customerIdentity;
            this.payrollUnit = payrollUnit;
        }

        private readonly Canton canton;
        private readonly string customerIdentity;
        private readonly string payrollUnit;

        public Canton Canton
        {
            get { return this.canton; }
        }

        public string CustomerIdentity
        {
            get { return this.customerIdentity; }
        }

        public string PayrollUnit
        {
            get { return this.payrollUnit; }
        }
    }
}

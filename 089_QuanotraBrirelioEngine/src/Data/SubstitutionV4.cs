/*
 * Immutable value wrapping a single declaration ID, convertible to the model-layer SubstitutionV4;
 * Id, equality and hashing all derive from that one ID.
 */
using System;

using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
    public sealed class SubstitutionV4 : ISubstitution, IEquatable<ISubstitution>
    {
        private readonly string declarationId;

        public Model.ISubstitution ToSubstitutionModel()
        {
            return new Model.SubstitutionV4 (this.DeclarationId);
        }

        public SubstitutionV4(string declarationId)
        {
            this.declarationId = declarationId;
        }

        public override int GetHashCode()
        {
            return this.DeclarationId.GetHashCode();
        }

        public sealed override bool Equals(object obj)
        {
            return Equals(obj as ISubstitution);
        }

        public string DeclarationId
        {
            get { return this.declarationId; }
        }

        public string Id
        {
            get { return this.declarationId; }
        }

        /// <summary>
        /// Only another SubstitutionV4 with an ordinally equal declaration ID matches, so a
        /// SubstitutionV3 whose Id has the same text is still unequal.
        /// </summary>
        public bool Equals(ISubstitution other)
        {
            var v4 = other as SubstitutionV4;
            return v4 != null
                && this.DeclarationId == v4.DeclarationId;
        }
    }
}

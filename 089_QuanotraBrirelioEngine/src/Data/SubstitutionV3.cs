/*
 * Immutable value pairing a request ID with a response ID, convertible to the model-layer
 * SubstitutionV3; equality and hashing use both IDs, while Id exposes only the response ID.
 */
using System;

using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
    public sealed class SubstitutionV3 : ISubstitution, IEquatable<ISubstitution>
    {
        private readonly string requestId;
        private readonly string responseId;

        public Model.ISubstitution ToSubstitutionModel()
        {
            return new Model.SubstitutionV3 (this.RequestId, this.ResponseId);
        }

        public SubstitutionV3(string requestId, string responseId)
        {
            this.requestId = requestId;
            this.responseId = responseId;
        }

        /// <summary>
        /// Equal IDs cancel under XOR: ("x","x") and ("y","y") both hash to 0, which is allowed
        /// because those instances are unequal.
        /// </summary>
        public override int GetHashCode()
        {
            // A null ID contributes zero to the hash.
            return (this.RequestId == null ? 0 : this.RequestId.GetHashCode()) ^ (this.ResponseId == null ? 0 : this.ResponseId.GetHashCode());
        }

        public sealed override bool Equals(object obj)
        {
            return Equals(obj as ISubstitution);
        }

        public string RequestId
        {
            get { return this.requestId; }
        }

        public string ResponseId
        {
            get { return this.responseId; }
        }

        /// <summary>
        /// Only another SubstitutionV3 can match, so a SubstitutionV4 or null gives false; string
        /// == compares ordinally and treats two nulls as equal.
        /// </summary>
        public bool Equals(ISubstitution other)
        {
            var v3 = other as SubstitutionV3;
            return v3 != null
                && this.RequestId == v3.RequestId
                && this.ResponseId == v3.ResponseId;
        }

        public string Id
        {
            get
            {
                return this.responseId;
            }
        }
    }
}

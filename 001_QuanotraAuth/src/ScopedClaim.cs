namespace Quanotra.Auth
{
    /// <summary>
    /// A claim that applies only to the resources its filter names; an empty filter applies
    /// everywhere.
    /// </summary>
    /// <param name="Claim">The claim.</param>
    /// <param name="Filter">The resource scopes the claim is limited to.</param>
    public sealed record ScopedClaim
        (
            Claim Claim,
            ResourceScopeCollection Filter
        )
    {
        /// <summary>
        /// Initializes a claim that applies to every resource.
        /// </summary>
        /// <param name="claim">The claim.</param>
        public ScopedClaim(Claim claim)
            : this(claim, ResourceScopeCollection.Empty)
        {
        }

        /// <summary>
        /// Determines whether the claim applies to the specified scope.
        /// </summary>
        public bool AppliesTo(ResourceScope scope)
        {
            return this.Filter.IsSubsetOf(scope);
        }

        public override string ToString()
        {
            return this.Filter.IsEmpty() ? this.Claim.ToString() : this.Claim + "\t" + this.Filter;
        }
    }
}

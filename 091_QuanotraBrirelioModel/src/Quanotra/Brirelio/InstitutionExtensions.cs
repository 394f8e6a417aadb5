using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio
{
    /// <summary>
    /// Helpers that read institution state from the addressee list.
    /// </summary>
    public static class InstitutionExtensions
    {
        /// <summary>
        /// Returns true if the institution's addressee has the value ProcessByDistributor=true for given addressees.
        /// </summary>
        public static bool IsProcessed(this IInstitution source, Addressees addressees)
        {
            // An institution without a matching addressee counts as not processed rather than
            // failing.
            var addressee = addressees[source.ReceiverId];
            return addressee != null && addressee.ProcessByDistributor;
        }
    }
}

/*
 * Abstract base for the number checkers; each concrete subclass supplies IsValid and Canonicalize.
 */
using Quanotra.Banking.Business.Utils;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal abstract class FinanceUtils : IFinanceUtils
    {
        public abstract bool IsValid(string number);
        public abstract string Canonicalize(string number);
    }
}

/*
 * Read-only account contract exposing a number, a label, and a start and end date.
 */
using System;

namespace Quanotra.Banking.Model.Account
{
    public interface IComptaAccount
    {
        string No { get; }
        string Label { get; }
        DateTime StartDate { get; }
        DateTime EndDate { get; }
    }
}

/*
 * Holds default accounting texts for booking categories. Each key is a category name, a dot and a
 * Swiss locale, so a lookup needs both parts, for example "Charges.de-CH".
 */
using System.Collections.Generic;

namespace Quanotra.Banking.Business.AccountingPlan
{
    public static class DefaultAccountingPlansLabels
    {
        public static Dictionary<string, string> DefaultLabels = new Dictionary<string, string>
        {
            { "CashDeposit.fr-CH", "Dépôt bancomat" },
            { "CashDeposit.de-CH", "Einzahlung Bankomat" },
            { "CashWithdrawal.fr-CH", "Retrait bancomat" },
            { "CashWithdrawal.de-CH", "Barbezug Bankomat" },
            { "UnknownDebit.fr-CH", "Paiement non identifié @Communication" },
            { "UnknownDebit.de-CH", "Nicht identifizierte Zahlung @Communication" },
            { "UnknownCredit.fr-CH", "Encaissement non identifié @Communication" },
            { "UnknownCredit.de-CH", "Nicht identifizierter Zahlungseingang @Communication" },
            { "IssuedDebit.fr-CH", "Paiement facture @CounterPartyName @Communication" },
            { "IssuedDebit.de-CH", "Zahlung der Rechnung @CounterPartyName @Communication" },
            { "IssuedSalaryDebit.fr-CH", "Paiement salaire du @BookingDate" },
            { "IssuedSalaryDebit.de-CH", "Lohnzahlung vom @BookingDate" },
            { "Charges.fr-CH", "Frais bancaires" },
            { "Charges.de-CH", "Bankspesen" },
            { "PositiveInterests.fr-CH", "Intérêts positifs" },
            { "PositiveInterests.de-CH", "Zinsen" },
            { "NegativeInterests.fr-CH", "Intérêts negatifs" },
            { "NegativeInterests.de-CH", "Negativzinsen" },
            { "IssuedCredit.fr-CH", "Encaissement facture n° @GroupNumber" },
            { "IssuedCredit.de-CH", "Zahlungseingang Rechnung Nr. @GroupNumber" },
        };
    }
}

/*
 * Read-only event contract describing the accounting data of one statement transaction. It ends
 * with an IValidationReport for that transaction.
 */
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Validation;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IStatementTransactionModified : IDomainEvent
	{
		string						Identification
		{
			get;
		}
		string						TransactionIdentification
		{
			get;
		}
		TransactionType				TransactionType
		{
			get;
		}
		string						MatchingRule
		{
			get;
		}
		string						BvrNumber
		{
			get;
		}
		/// <summary>
		/// Many settings come in pairs, a base value and a Custom counterpart, such as Management
		/// and CustomManagement or VatCode and CustomVatCode.
		/// </summary>
		TransactionManagement		Management
		{
			get;
		}
		CustomTransactionManagement	CustomManagement
		{
			get;
		}
		string						TransitAccount
		{
			get;
		}
		string						CustomTransitAccount
		{
			get;
		}
		string						AssetsAccount
		{
			get;
		}
		string						CustomAssetsAccount
		{
			get;
		}
		string						GroupNumber
		{
			get;
		}
		string						CustomGroupNumber
		{
			get;
		}
		string						PieceNumber
		{
			get;
		}
		string						CustomPieceNumber
		{
			get;
		}
		string						VatCode
		{
			get;
		}
		string						CustomVatCode
		{
			get;
		}
		/// <summary>
		/// Both VAT rates are nullable decimals, so either one can be absent.
		/// </summary>
		decimal?					VatRate
		{
			get;
		}
		decimal?					CustomVatRate
		{
			get;
		}
		string						AnalyticCode
		{
			get;
		}
		string						CustomAnalyticCode
		{
			get;
		}
		/// <summary>
		/// The label pairs a custom value with a synthesized one rather than with a plain base
		/// value.
		/// </summary>
		string						CustomAccountingLabel
		{
			get;
		}
		string						SynthesizedAccountingLabel
		{
			get;
		}
		AccountingTextType			AccountingTextType
		{
			get;
		}
		string						AccountingPeriod
		{
			get;
		}
		string						TemplateIdentification
		{
			get;
		}
		IValidationReport			Validation
		{
			get;
		}
	}
}

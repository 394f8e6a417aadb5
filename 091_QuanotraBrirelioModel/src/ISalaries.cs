/*
 * Declares salary, salary-group and salary-result interfaces, each exposing the ReceiverId of its
 * receiver, with marker subinterfaces for institutions, insurances and offices. A group is an
 * enumerable of ISalary, and a result combines a notifications group with a result status choice.
 */
namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Salaries, salary groups, totals and results of one receiver kind.
	/// </summary>
	public interface ISalary : ISdModel
	{
		ReceiverId ReceiverId
		{
			get;
		}
	}

	/// <summary>
	/// The group is itself enumerable, so callers iterate it directly to reach its salaries.
	/// </summary>
	public interface ISalaryGroup : ISdModel, System.Collections.Generic.IEnumerable<ISalary>
	{
		ReceiverId ReceiverId
		{
			get;
		}
	}

	public interface IInstitutionSalary : ISalary
	{
	}

	public interface IInsuranceSalary : IInstitutionSalary
	{
	}

	public interface IOfficeSalary : ISalary
	{
	}

	public interface IInstitutionSalaryGroup : ISalaryGroup
	{
	}

	public interface IInsuranceSalaryGroup : IInstitutionSalaryGroup
	{
	}

	public interface IOfficeSalaryGroup : ISalaryGroup
	{
	}

	/// <summary>
	/// Totals extend IReceiver rather than ISalary, so no ReceiverId property is declared for them
	/// in this file.
	/// </summary>
	public interface IInstitutionTotals : IReceiver
	{
	}

	public interface IInsuranceTotals : IInstitutionTotals
	{
	}

	public interface IReceiverSalaryResult : INotificationsGroup, IResultStatusChoice
	{
		ReceiverId ReceiverId
		{
			get;
		}
	}

	public interface IInstitutionSalaryResult : IReceiverSalaryResult
	{
	}

	public interface IInsuranceSalaryResult : IInstitutionSalaryResult
	{
	}

	public interface IOfficeSalaryResult : IReceiverSalaryResult
	{
	}
}

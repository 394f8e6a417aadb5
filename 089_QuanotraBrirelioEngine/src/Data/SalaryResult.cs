/*
 * Base of the engine salary results and the factory that builds them from a model salary result.
 * FromModel checks the model status and returns an error, processing, release-missing or success
 * result. Success statuses are split by institution (BVG/LPP, tax at source, AHV/AVS) and then by
 * the shape of the quittance. The private helpers receive the model SalaryResult itself as their
 * notifications group.
 */
using System;
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{

	public abstract class SalaryResult
	{
		public SalaryResult(INotificationsGroup notifications)
		{
			this.notifications = notifications;
		}

		/// <summary>
		/// Gets the type of the result (success, error, processing, datareleasemissing).
		/// </summary>
		/// <value>The type of the result.</value>
		public abstract SalaryResultType Type
		{
			get;
		}

		/// <summary>
		/// Gets the notifications (informative messages, warnings and errors).
		/// </summary>
		/// <value>The notifications (informative messages, warnings and errors).</value>
		public INotificationsGroup Notifications
		{
			get
			{
				return this.notifications;
			}
		}





		/// <summary>
		/// source must not be null, since its Status is read at once.
		/// </summary>
		public static SalaryResult FromModel(Quanotra.Brirelio.Model.SalaryResult source)
		{
			var status = source.Status;

			// Order matters: the error, processing and release-missing checks run before any
			// success check. The institution-specific success types are checked before the generic
			// ResultSuccess, so a status that matches several types takes the first match.
			if (status is IResultError)
			{
				var error = (status as IResultError);
				return new SalaryResultError(source, Data.Error.FromModel(error));
			}
			if (status is IResultProcessing)
			{
				var processing = (status as IResultProcessing);
				return new SalaryResultProcessing(source, processing.ExpectedAvailability);
			}
			if (status is ICompletionReleaseIsMissing)
			{
				return new SalaryResultDataReleaseMissing(source);
			}

			// Each institution-specific branch hands the full model result on, so the result it
			// returns can expose the model's notifications.
			if (status is BvgLppSuccess)
			{
				var success = status as BvgLppSuccess;
				return SalaryResult.FromBvgLppSuccessModel(success, source);
			}

			if (status is TaxAtSourceSuccess)
			{
				var success = status as TaxAtSourceSuccess;
				return SalaryResult.FromTaxAtSourceSuccessModel(source, success);
			}

			if (status is AhvAvsSuccess)
			{
				var success = status as AhvAvsSuccess;
				return SalaryResult.FromAhvAvsSuccessModel(source, success);
			}


			// Generic success fallback for statuses that matched none of the three
			// institution-specific success types.
			if (status is ResultSuccess)
			{
				return new SalaryResultSuccess(source);
			}

			// A null status, or a status type not listed above, ends here.
			throw new NotImplementedException();
		}
		
		
		/// <summary>
		/// Takes the status first and the notifications second; FromTaxAtSourceSuccessModel and
		/// FromAhvAvsSuccessModel take their two arguments the other way round. The result combines
		/// the institution, its GeneralValidAsOf date, the code descriptions, the converted staff
		/// and the two summary figures.
		/// </summary>
		private static BvgLppSalaryResultSuccess FromBvgLppSuccessModel(BvgLppSuccess source, INotificationsGroup notifications)
		{
			var institution = source.Institution;
			var summary = source.Summary;

			return new BvgLppSalaryResultSuccess
				(
					notifications,      Data.Insurance.FromModel(institution),
					source.ChangesConsideredUpTo,   institution.GeneralValidAsOf,
					LppCodeDefinition.FromModel(source.CodeDescriptions),
					Data.LppEmployee.FromModel(source.Staff),
					summary.Persons,    summary.ContributionsBvgLppCode
				);
		}

		private static SalaryResult FromTaxAtSourceSuccessModel(Quanotra.Brirelio.Model.SalaryResult source, TaxAtSourceSuccess model)
		{
			var quittanceWithoutCompletion = model.QuittanceWithoutCompletion;

			// Tax at source has two shapes. Without a QuittanceWithoutCompletion block the result
			// carries the institution and ChangesConsideredUpTo; with the block it carries only
			// the institution.
			if (quittanceWithoutCompletion == null)
			{
				return SalaryResult.FromTaxAtSourceResultModel(model, source);
			}
			else
			{
				return SalaryResult.FromTaxAtSourceQuittanceWithoutCompletionModel(model, source);
			}
		}

		private static TaxAtSourceSalaryResultSuccess FromTaxAtSourceResultModel(TaxAtSourceSuccess source, INotificationsGroup notifications)
		{
			var institution = source.Institution;
			var summary = source.Summary;

			return new TaxAtSourceSalaryResultSuccess
				(
					notifications,      Data.TaxAtSource.FromModel(institution),
					source.ChangesConsideredUpTo
				);
		}

		private static TaxAtSourceSalaryQuittanceWithoutCompletion FromTaxAtSourceQuittanceWithoutCompletionModel(TaxAtSourceSuccess source, INotificationsGroup notifications)
		{
			var institution = source.Institution;

			return new TaxAtSourceSalaryQuittanceWithoutCompletion
				(
					notifications,      Data.TaxAtSource.FromModel(institution)
				);
		}

		private static SalaryResult FromAhvAvsSuccessModel(Quanotra.Brirelio.Model.SalaryResult source, AhvAvsSuccess model)
		{
			var quittanceWithoutCompletion = model.QuittanceWithoutCompletion;

			// AHV/AVS has three shapes, chosen in this order. A QuittanceWithoutCompletion block
			// wins first; otherwise a Result block gives a result with ChangesConsideredUpTo;
			// otherwise the status becomes a quittance with completion. For example, a status with
			// both blocks set is treated as a quittance without completion.
			if (quittanceWithoutCompletion != null)
			{
				return SalaryResult.FromAhvAvsQuittanceWithoutCompletionModel(model, source);
			}
			else
			{
				if (model.Result != null)
				{
					return SalaryResult.FromAhvAvsResultModel(model.Result, source);
				}
				else
				{
					return SalaryResult.FromAhvAvsQuittanceWithCompletionModel(model, source);
				}
			}
		}

		private static AhvAvsSalaryResultSuccess FromAhvAvsResultModel(AhvAvsSuccess.ResultType source, INotificationsGroup notifications)
		{
			// Here the institution is reached through Result.Owner, while the quittance helpers
			// read it from the status directly.
			var institution = source.Owner.Institution;
			var summary = source.Summary;

			return new AhvAvsSalaryResultSuccess
				(
					notifications,      Data.AhvAvs.FromModel(institution),
					source.ChangesConsideredUpTo
				);
		}

		private static AhvAvsSalaryQuittanceWithoutCompletion FromAhvAvsQuittanceWithoutCompletionModel(AhvAvsSuccess source, INotificationsGroup notifications)
		{
			var institution = source.Institution;

			return new AhvAvsSalaryQuittanceWithoutCompletion
				(
					notifications,      Data.AhvAvs.FromModel(institution)
				);
		}

		private static AhvAvsSalaryQuittanceWithCompletion FromAhvAvsQuittanceWithCompletionModel(AhvAvsSuccess source, INotificationsGroup notifications)
		{
			var institution = source.Institution;

			return new AhvAvsSalaryQuittanceWithCompletion
				(
					notifications,      Data.AhvAvs.FromModel(institution)
				);
		}

		
		private readonly INotificationsGroup notifications;
	}

}

/*
 * Interfaces for institution receivers, combining the generic receiver, info and institution
 * contracts by multiple inheritance into instance, reference and state views.
 */
using System;
using Quanotra.Brirelio;

namespace Quanotra.Brirelio.Engine.Model
{
	public interface ITaxInfo : IOfficeInfo
	{
		/// <summary>
		/// Nullable here, unlike ITaxAtSourceInfo, where the canton is required.
		/// </summary>
		Canton? CantonId { get;}
	}

	public interface ITaxAtSourceInfo : IInstitutionInfo
	{
		Canton CantonId { get;}
		
		String CustomerIdentity { get; }
		String PayrollUnit { get; }
	}

	public interface IInstitutionInstance : IInstitutionInfo, IReceiverInfo, IInstitution
	{
		String InstitutionId { get; }
	}

	public interface IInstitutionReference : IReceiverReference, IInstitution
	{
		String InstitutionId { get; }
	}

	public interface IInstitutionState : IReceiverState, IInstitution
	{
		/// <summary>
		/// The two overloads create an identification either from an Institutions value or from a
		/// single IInstitution.
		/// </summary>
		IInstitutionIdentification CreateIdentification(Institutions institutions);
		IInstitutionIdentification CreateIdentification(IInstitution institution);
	}

	public interface IBvgLppIdentification : IInsuranceIdentification, IInstitutionIdentification
	{
		IBvgLppConsumer Institution { get; }
	}

	public interface IBvgLppInstance : ICommonInsuranceInstance, IInsuranceInstance, IInstitutionInstance, IBvgLppInfo
	{
		DateTime GeneralValidAsOf { get; }
		String PayrollUnit { get; }
	}
}

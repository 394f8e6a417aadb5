/*
 * Declares a tree of marker interfaces that sort receivers by kind (institution, insurance, tax at
 * source, office) and by view (identification, info, instance, consumer, reference, state). A type
 * for one kind and one view extends both its kind interface and the matching view of its parent
 * kind. Code can then test an object either by what receiver it is or by which view it offers. No
 * interface here declares members, so any members come from the base interfaces they extend.
 */
namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Receivers are institutions (insurances and the tax-at-source institutions) and offices
	/// (tax and statistic); each kind is seen as identification, info, instance, consumer,
	/// reference and state.
	/// </summary>
	public interface IInstitution : IReceiver
	{
	}

	public interface IInstitutionIdentification : IReceiverIdentification, IInstitution
	{
	}

	public interface IInstitutionInfo : IReceiverInfo, IInstitution
	{
	}

	/// <summary>
	/// A consumer extends only the info view, so every institution consumer is also an institution
	/// info but not an identification.
	/// </summary>
	public interface IInstitutionConsumer : IInstitutionInfo
	{
	}

	public interface IInsurance : IInstitution
	{
	}

	public interface IInsuranceIdentification : IInstitutionIdentification, IInsurance
	{
	}

	public interface IInsuranceInfo : IInstitutionInfo, IInsurance
	{
	}

	public interface IInsuranceInstance : IInstitutionInstance, IInsuranceInfo
	{
	}

	/// <summary>
	/// Inherits from both the insurance info and the institution consumer, so a test for either
	/// interface matches an insurance consumer.
	/// </summary>
	public interface IInsuranceConsumer : IInsuranceInfo, IInstitutionConsumer
	{
	}

	public interface IInsuranceReference : IInstitutionReference, IInsurance
	{
	}

	public interface IInsuranceState : IInstitutionState, IInsurance
	{
	}

	/// <summary>
	/// Four kinds in this file derive from this: IBvgLpp, IKtgAmc, IUvgLaa and IUvgzLaac; their
	/// instance views go through ICommonInsuranceInstance.
	/// </summary>
	public interface ICommonInsurance : IInsuranceReference
	{
	}

	public interface ICommonInsuranceInstance : IInsuranceInstance, ICommonInsuranceInfo
	{
	}

	public interface IAhvAvs : IInsuranceReference
	{
	}

	public interface IAhvAvsInstance : IInsuranceInstance, IAhvAvsInfo
	{
	}

	public interface IFakCaf : IInsuranceReference
	{
	}

	public interface IFakCafInstance : IInsuranceInstance, IFakCafInfo
	{
	}

	public interface ISuva : IInsuranceReference
	{
	}

	public interface ISuvaInstance : IInsuranceInstance, ISuvaInfo
	{
	}

	public interface IBvgLpp : ICommonInsurance
	{
	}

	public interface IBvgLppInfo : ICommonInsuranceInfo
	{
	}

	/// <summary>
	/// For this kind the file declares info and consumer views but no instance view, unlike the
	/// other common insurances.
	/// </summary>
	public interface IBvgLppConsumer : IInsuranceConsumer, IBvgLppInfo
	{
	}

	public interface IKtgAmc : ICommonInsurance
	{
	}

	/// <summary>
	/// Adds nothing to ICommonInsuranceInstance; it only marks the kind so callers can tell it
	/// apart by type.
	/// </summary>
	public interface IKtgAmcInstance : ICommonInsuranceInstance
	{
	}

	public interface IUvgLaa : ICommonInsurance
	{
	}

	public interface IUvgLaaInstance : ICommonInsuranceInstance
	{
	}

	public interface IUvgzLaac : ICommonInsurance
	{
	}

	public interface IUvgzLaacInstance : ICommonInsuranceInstance
	{
	}

	/// <summary>
	/// Tax at source sits directly under the institution reference, not under IInsurance, so
	/// insurance type tests do not match it.
	/// </summary>
	public interface ITaxAtSource : IInstitutionReference
	{
	}

	public interface ITaxAtSourceInstance : IInstitutionInstance, ITaxAtSourceInfo
	{
	}

	/// <summary>
	/// Offices form a branch parallel to institutions under IReceiver, with the same
	/// identification, info, consumer, reference and state views.
	/// </summary>
	public interface IOffice : IReceiver
	{
	}

	public interface IOfficeIdentification : IReceiverIdentification, IOffice
	{
	}

	public interface IOfficeInfo : IReceiverInfo, IOffice
	{
	}

	public interface IOfficeConsumer : IOfficeInfo
	{
	}

	public interface IOfficeReference : IReceiverReference, IOffice
	{
	}

	public interface IOfficeState : IReceiverState, IOffice
	{
	}

	public interface ITax : IOffice
	{
	}

	public interface ITaxReference : IOfficeReference
	{
	}

	public interface IStatisticReference : IOfficeReference
	{
	}
}

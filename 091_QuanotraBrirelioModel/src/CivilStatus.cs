using System;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Lists the possible civil statuses.
	/// </summary>
	public enum CivilStatus
	{
		/// <summary>
		/// Civil status is unknown. This information can only be used in a salary declaration
		/// response or if an employee is quit and for the version 4.0.
		/// </summary>
		Unknown = 0,
		
		/// <summary>
		/// The person is single.
		/// </summary>
		Single = 1,

		/// <summary>
		/// The person is married.
		/// </summary>
		Married = 2,

		/// <summary>
		/// The person has lost her spouse through decease.
		/// </summary>
		Widowed = 3,

		/// <summary>
		/// The person is divorced.
		/// </summary>
		Divorced = 4,

		/// <summary>
		/// The person is legally separated.
		/// </summary>
		Separated = 5,

		#region Valid only in Brirelio 3.2 or above

		/// <summary>
		/// The person is in a partnership.
		/// </summary>
		RegisteredPartnership = 6,

		/// <summary>
		/// The partnership has been dissolved by law.
		/// </summary>
		PartnershipDissolvedByLaw = 7,

		/// <summary>
		/// The partnership has been dissolved as a result of the decease of one of the partners.
		/// </summary>
		PartnershipDissolvedByDeath = 8,

		/// <summary>
		/// The partnership has been dissolved as a result of the declaration of death of one of the partners.
		/// </summary>
		PartnershipDissolvedByDeclarationOfLost = 9

		#endregion
	}
}

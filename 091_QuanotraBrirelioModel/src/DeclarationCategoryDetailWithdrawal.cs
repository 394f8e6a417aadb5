using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Reads a withdrawal declaration category detail, accepted only when rooted at Withdrawal.
	/// </summary>
	public class DeclarationCategoryDetailWithdrawal : DeclarationCategoryDetailBase
	{
		public DeclarationCategoryDetailWithdrawal(XElement element)
			: base (element)
		{
		}

		public DeclarationCategoryDetailWithdrawal(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public DeclarationCategoryReasonWithdrawal Reason
		{
			get
			{
				// Hyphens become underscores before parsing, so "Settled-C" reads as Settled_C; if
				// Reason is missing, Replace is called on null and throws.
				string value = ((string) this.Element (SdTag.Reason)).Replace ('-', '_');
				return (DeclarationCategoryReasonWithdrawal) System.Enum.Parse (typeof (DeclarationCategoryReasonWithdrawal), value, true);
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Withdrawal;
			}
		}
	}
}

using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Reads a mutation declaration category detail, accepted only when rooted at Mutation.
	/// </summary>
	public class DeclarationCategoryDetailMutation : DeclarationCategoryDetailBase
	{
		public DeclarationCategoryDetailMutation(XElement element)
			: base (element)
		{
		}

		public DeclarationCategoryDetailMutation(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public DeclarationCategoryReasonMutation Reason
		{
			get
			{
				// A missing Reason yields null, and Enum.Parse then throws; the match ignores
				// case.
				string value = (string) this.Element (SdTag.Reason);
				return (DeclarationCategoryReasonMutation) System.Enum.Parse (typeof (DeclarationCategoryReasonMutation), value, true);
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Mutation;
			}
		}
	}
}

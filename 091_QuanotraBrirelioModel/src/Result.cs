/*
 * Wraps the result elements that PlausibilitySuccess reads from V4 on. Result carries Credentials,
 * and CompletionAndResult extends it with Completion, so credentials can be read from either
 * through the base type.
 */
using System.Xml.Linq;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "By design.")]
	public class Result : SdModel
	{
		public Result(XElement element)
			: base(element)
		{
		}

		public Result(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public Credentials Credentials
		{
			get
			{
				// A missing Credentials child gives null, which
				// InstitutionState.CreateIdentification rejects with an exception.
				var element = this.Element(SdcTag.Credentials);
				if (element != null)
				{
					return new Credentials(element, this.Version);
				}
				return null;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Result;
			}
		}
	}

	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "By design.")]
	public class CompletionAndResult : Result
	{
		public CompletionAndResult(XElement element)
			: base(element)
		{
		}

		public CompletionAndResult(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public AccessInformation Completion
		{
			get
			{
				var element = this.Element(SdcTag.Completion);
				if (element != null)
				{
					return new AccessInformation(element, this.Version);
				}
				return null;
			}
		}

		/// <summary>
		/// Overrides the base list, so this type lists only the CompletionAndResult tag and not
		/// Result.
		/// </summary>
		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.CompletionAndResult;
			}
		}
	}
}

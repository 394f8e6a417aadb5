/*
 * Common wrapper for a result status element; it gives each status access to its AddresseeContext
 * child.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class ResultStatus : SdModel, IResultStatus
	{
		public ResultStatus(XElement element)
			: base(element)
		{
		}

		public ResultStatus(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public AddresseeContext AddresseeContext
		{
			get
			{
				// Builds a new AddresseeContext on each read; returns null when the child is
				// absent.
				XElement e = this.Element (SdcTag.AddresseeContext);

				if (e != null)
				{
					return new AddresseeContext (e, this.Version);
				}
				
				return null;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				// AhvAvsMinimalResultStatus replaces this list with one that names NotSupported
				// instead of Error.
				yield return SdcTag.Error;
				yield return SdcTag.Success;
				yield return SdcTag.Processing;
				yield return SdcTag.CompletionReleaseIsMissing;
			}
		}
	}
}

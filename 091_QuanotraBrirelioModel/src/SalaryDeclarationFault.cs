/*
 * Models a salary declaration fault made of an optional fault context and an optional fault state.
 * Static helpers try to build one from text or from an element and return null when construction
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class SalaryDeclarationFault : SdModel
	{
		public static SalaryDeclarationFault TryParse(string text)
		{
			// XElement.Parse runs outside the try in TryCreate, so malformed text still throws.
			return TryCreate(XElement.Parse(text));
		}

		public static SalaryDeclarationFault TryCreate(XElement element)
		{
			// Any exception raised during construction is swallowed and reported as null.
			try
			{
				return new SalaryDeclarationFault(element);
			}
			catch
			{
			}

			return null;
		}

		public SalaryDeclarationFault(XElement element) : base(element)
		{
		}

		public SalaryDeclarationFault(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public FaultContext FaultContext
		{
			get
			{
				var element = Element(SdcTag.FaultContext);
				if (element != null)
					return new FaultContext(element, Version);
				return null;
			}
		}

		public FaultState FaultState
		{
			get
			{
				var element = Element(SdcTag.FaultState);
				if (element != null)
					return new FaultState(element, Version);
				return null;
			}
		}

		/// <summary>
		/// Two root forms are accepted: FaultInformation from the Sdc tags, as read by
		/// Error.FaultInformation, and SalaryDeclarationFault from the Sdst tags.
		/// </summary>
		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.FaultInformation; }
		}

		protected override IEnumerable<SdstTag> AllowedSdstRootTags
		{
			get { yield return SdstTag.SalaryDeclarationFault; }
		}
	}
}

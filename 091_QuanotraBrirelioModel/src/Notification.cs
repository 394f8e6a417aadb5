/*
 * Abstract notification exposing a quality level, a decimal description code and a text.
 * SdNotification and SdcNotification implement it, each reading its own tag set.
 */
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public  abstract class Notification : SdModel, INotification
	{
		public abstract QualityLevel QualityLevel { get; }

		public abstract Decimal DescriptionCode { get; }

		public abstract string Description { get; }

		#region Constructors
		public Notification(XElement element) : base(element)
		{
		}

		public Notification(XElement element, BrirelioVersion version) : base(element, version)
		{
		}
		#endregion

	}
}

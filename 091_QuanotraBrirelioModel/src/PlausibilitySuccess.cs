/*
 * Reads the credentials and completion login data of a successful receiver across a format change.
 * Before V4 both come from AddresseeContext. From V4, Completion comes from CompletionAndResult,
 * and Credentials come from CompletionAndResult or, when that is absent, from Result. The private
 * readers throw before V4, but the public properties only call them from V4 on.
 */
using System;

using System.Xml.Linq;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	public class PlausibilitySuccess : SdModel, IPlausibilitySuccess, ICompletionLoginInformation
	{
		public PlausibilitySuccess(XElement element)
			: base(element)
		{
		}

		public PlausibilitySuccess(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		/// <summary>
		/// Completion and Credentials consult this only for pre-V4 replies, though it is public for
		/// any version.
		/// </summary>
		public AddresseeContext AddresseeContext
		{
			get
			{
				var element = this.Element(SdcTag.AddresseeContext);
				if (element != null)
				{
					return new AddresseeContext(element, this.Version);
				}
				return null;
			}
		}

		/// <summary>
		/// Wraps the Notification child and returns null when the success has none.
		/// </summary>
		public SuccessNotifications Notifications
		{
			get
			{
				var element = this.Element(SdcTag.Notification);
				if (element != null)
				{
					return new SuccessNotifications(element, this.Version);
				}
				return null;
			}
		}

		public AccessInformation Completion
		{
			get
			{
				if (this.Version < BrirelioVersion.V4)
				{
					var context = this.AddresseeContext;
					if (context != null)
					{
						return context.Completion;
					}
					return null;
				}
				else
				{
					var completionAndResult = this.CompletionAndResult;
					if (completionAndResult != null)
					{
						return completionAndResult.Completion;
					}
					return null;
				}
			}
		}

		public Credentials Credentials
		{
			get
			{
				if (this.Version < BrirelioVersion.V4)
				{
					var context = this.AddresseeContext;
					if (context != null)
					{
						return context.Credentials;
					}
					return null;
				}
				else
				{
					// The cast gives both operands the type Result, which CompletionAndResult
					// derives from. A CompletionAndResult that is present wins even when a Result
					// child also exists.
					var result = (Result)this.CompletionAndResult ?? this.Result;
					if (result != null)
					{
						return result.Credentials;
					}
					return null;
				}
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Success;
			}
		}

		private CompletionAndResult CompletionAndResult
		{
			get
			{
				if (this.Version < BrirelioVersion.V4)
				{
					throw this.PropertyNotAvailableException(SdcTag.CompletionAndResult);
				}
				var element = this.Element(SdcTag.CompletionAndResult);
				if (element != null)
				{
					return new CompletionAndResult(element, this.Version);
				}
				return null;
			}
		}

		private Result Result
		{
			get
			{
				if (this.Version < BrirelioVersion.V4)
				{
					throw this.PropertyNotAvailableException(SdcTag.Result);
				}
				var element = this.Element(SdcTag.Result);
				if (element != null)
				{
					return new Result(element, this.Version);
				}
				return null;
			}
		}
	}
}

using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>UploadStatusRequest</c> class is the base class for the requests
	/// initiated by the 'life-cycle' functions.
	/// </summary>
	public abstract class UploadStatusRequest : ServiceRequest
	{
		/// <summary>
		/// This constructor creates an instance by wrapping up the document element 
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="tag">The tag.</param>
		/// <param name="requestContext">The request context.</param>
		/// <param name="jobKey">The job key.</param>
		public UploadStatusRequest(SdstTag tag, RequestContext requestContext, string jobKey)
			: base (requestContext, tag)
		{
			// The key is written after the base constructor has created the document, since the
			// setter writes into that document.
			this.JobKey = jobKey;
		}


		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="document">The document element.</param>
		public UploadStatusRequest(XDocument document)
			: base (document)
		{
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="document">The document element.</param>
		/// <param name="version">The version.</param>
		public UploadStatusRequest(XDocument document, BrirelioVersion version)
			: base (document, version)
		{
		}

		/// <summary>
		/// Gets the job key.
		/// </summary>
		/// <value>The job key.</value>
		public string JobKey
		{
			get
			{
				// Returns null when the job element is absent.
				return (string) this.Element (SdcTag.JobKey);
			}
			private set
			{
				this.SetValue (SdcTag.JobKey, value);
			}
		}

		/// <summary>
		/// Modifies the current service url.
		/// </summary>
		/// <param name="requestContext">The request context.</param>
		/// <param name="jobKey">The job key.</param>
		/// <returns>The modified service</returns>
		protected T Modify<T>(RequestContext requestContext = null, string jobKey = null)
			where T : UploadStatusRequest
		{
			// The base call changes this instance in place, so no copy is made; the returned value
			// is this same object.
			base.Modify<T> (requestContext);
			// The job key is always overwritten, so omitting it clears any existing key rather
			// than keeping it.
			this.JobKey = jobKey;

			return this as T;
		}

		/// <summary>
		/// Returns an equivalent service request with the specified changes.
		/// </summary>
		/// <param name="requestContext">The request context.</param>
		/// <param name="jobKey">The job key.</param>
		/// <returns>The (possibly cloned) request.</returns>
		protected T With<T>(RequestContext requestContext = null, string jobKey = null)
			where T : UploadStatusRequest
		{
			var request = base.With<T> (requestContext);

			// A different instance means the base already cloned, so the clone can be changed
			// directly without touching this request.
			if (request != this)
			{
				request.JobKey = jobKey ?? request.JobKey;
				return request;
			}
			else
			{
				// No clone was needed for the context, so the job key decides on its own whether a
				// copy is made.
				return ((UploadStatusRequest) (object) request).With<T> (jobKey);
			}
		}

		///<inheritdoc/>
		protected override IEnumerable<SdcTag> OrderedSdcTags
		{
			get
			{
				// The test case id must come before the job element when elements are written in
				// order.
				yield return SdcTag.TestCase;
				yield return SdcTag.JobKey;
			}
		}

		/// <summary>
		/// Returns an equivalent service request with the specified changes.
		/// </summary>
		/// <param name="jobKey">The job key.</param>
		/// <returns>The (possibly cloned) request.</returns>
		private T With<T>(string jobKey)
			where T : UploadStatusRequest
		{
			// A clone is made only when the key really changes, so unchanged requests are returned
			// as is and shared.
			if (SdModel.WillCauseChange (this.JobKey, jobKey))
			{
				var request = this.Clone<T> ();
				request.JobKey = jobKey;
				return request;
			}
			else
			{
				return this as T;
			}
		}
	}
}

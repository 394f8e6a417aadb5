namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>ServiceFunction</c> class wraps up a request with its expected response that
	/// can occur due to the request. It can be used as an abstract representation of a
	/// common protocol.
	/// </summary>
	public class ServiceFunction
	{
		private readonly ServiceRequest request;
		private readonly ServiceResponse response;

		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceFunction"/> class.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="response">The response.</param>
		public ServiceFunction(ServiceRequest request, ServiceResponse response)
		{
			// Either part may be null; the pair is stored as given and never checked.
			this.request = request;
			this.response = response;
		}

		/// <summary>
		/// Gets the request.
		/// </summary>
		/// <value>The request.</value>
		public ServiceRequest Request
		{
			get
			{
				return this.request;
			}
		}

		/// <summary>
		/// Gets the response.
		/// </summary>
		/// <value>The response.</value>
		public ServiceResponse Response
		{
			get
			{
				return this.response;
			}
		}
	}
}

/*
 * Pairs a service request with its response; both are set once in the constructor, never checked
 * for null, and only readable afterwards.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	public class ServiceFunction
	{
		public ServiceFunction(ServiceRequest request, ServiceResponse response)
		{
			this.request = request;
			this.response = response;
		}


		public ServiceRequest Request
		{
			get { return this.request; }
		}

		public ServiceResponse Response
		{
			get { return this.response; }
		}


		private readonly ServiceRequest request;
		private readonly ServiceResponse response;
	}
}

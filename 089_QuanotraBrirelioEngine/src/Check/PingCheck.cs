/*
 * Checks that the service answers a ping. Create picks a V3 or V4 variant by engine version.
 * ExecuteCheck records the local time, sends the variant's request over an unsecured web service
 * and stores the server time from the reply. IsSuccess needs a finished, error-free run and then
 * defers to the variant's time test.
 */
using Quanotra;
using Quanotra.Brirelio.Engine;
using Quanotra.Brirelio.Model;
using System.Xml.Linq;


namespace Quanotra.Brirelio.Engine.Check
{


	public abstract class PingCheck : AbstractCheck
	{


		public static PingCheck Create(IBrirelioEngine engine)
		{
			var version = engine.Version;

			// Versions below V4 get the V3 ping, all others the V4 ping.
			if (version < BrirelioVersion.V4)
			{
				//	V3.0 - pings do not take a DateTime parameter.
				return new V3 (engine);
			}
			else
			{
				//	V4.0 - pings take a DateTime parameter.
				return new V4 (engine);
			}
		}


		/// <summary>
		/// Private, so only the nested V3 and V4 classes can derive from it, and code outside this
		/// class gets instances through Create.
		/// </summary>
		private PingCheck(IBrirelioEngine engine)
			: base(engine)
		{ }

		private System.DateTime					time;
		private System.DateTime					resultTime;

		public override bool IsSuccess
		{
			get
			{
				if (this.IsFinished == false ||
					this.ErrorOccured)
				{
					return false;
				}

				return this.IsResultTimeCorrect;
			}
		}

		public abstract bool IsResultTimeCorrect
		{
			get;
		}

		public override System.DateTime Time
		{
			get { return this.time; }
		}

		public override System.DateTime ResultTime
		{
			get { return this.resultTime; }
		}

		protected override void ExecuteCheck()
		{
			var service = this.Engine.BuildUnsecuredWebService ();

			// Set before CreateRequest, because V4 puts this value in the request.
			this.time = System.DateTime.Now;
			this.Request = this.CreateRequest ();
			XDocument responseDocument = this.Request.GetResponseDocument(service);

			var response = new PingResponse (responseDocument);
			this.resultTime = response.SystemDateTime;

			this.Response = response;
		}

		protected abstract Ping CreateRequest();


		private class V3 : PingCheck
		{

			
			public V3(IBrirelioEngine engine)
				: base(engine)
			{ }


			/// <summary>
			/// V3 sends no time, so there is nothing to compare and the time test always passes.
			/// </summary>
			public override bool					IsResultTimeCorrect
			{
				get { return true; }
			}

			protected override Ping CreateRequest()
			{
				return Ping.Create (this.Engine.Version, null);
			}
		}


		private class V4 : PingCheck
		{


			public V4(IBrirelioEngine engine)
				: base(engine)
			{ }


			public override bool					IsResultTimeCorrect
			{
				get
				{
					// Absolute gap between the sent local time and the server time, accepted up to
					// AbstractCheck.MaximumTimeGap.
					System.TimeSpan tolerance = (this.Time - this.ResultTime).Duration ();
					return tolerance <= AbstractCheck.MaximumTimeGap;
				}
			}

			protected override Ping CreateRequest()
			{
				return Ping.Create (this.Engine.Version, this.time);
			}
		}


	}
}

/*
 * Converts a job state into one plausibility result for each receiver. For every receiver state,
 * the end receiver is resolved from that state and the original upload request. The status object
 * then decides which subclass is built: ignored, processing, error, success or delayed. Each
 * subclass reports its kind through Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public abstract class PlausibilityResult
	{
		public PlausibilityResult(EndReceiver endReceiver)
		{
			this.endReceiver = endReceiver;
		}

		public EndReceiver EndReceiver
		{
			get
			{
				return this.endReceiver;
			}
		}

		public abstract PlausibilityResultType Type { get; }


		public static IEnumerable<PlausibilityResult> FromModel(Sb.JobState source, Sb.UploadRequest uploadRequest)
		{
			// The results are deferred, so each enumeration resolves the receivers and statuses
			// again.
			return source.Select(state => PlausibilityResult.FromStateModel(state, uploadRequest));
		}

		private static PlausibilityResult FromStateModel(Sb.IReceiverState source, Sb.UploadRequest uploadRequest)
		{
			EndReceiver endReceiver = EndReceiver.FromReceiverState(source, uploadRequest);
			return PlausibilityResult.FromStatusModel(source.Status, endReceiver);
		}

		private static PlausibilityResult FromStatusModel(Sb.IPlausibilityStatus source, EndReceiver endReceiver)
		{
			// The type checks run in a fixed order, so a status implementing several of these
			// interfaces becomes the first match.
			if (source is Sb.IPlausibilityIgnored)
			{
				return new PlausibilityResultIgnored(endReceiver);
			}
			else if (source is Sb.IPlausibilityProcessing)
			{
				return new PlausibilityResultProcessing(endReceiver);
			}
			else if (source is Sb.IPlausibilityError)
			{
				var error = source as Sb.IPlausibilityError;
				return new PlausibilityResultError(endReceiver, Data.Error.FromModel(error));
			}
			else if (source is Sb.IPlausibilitySuccess)
			{
				var success = source as Sb.IPlausibilitySuccess;
				var scn = success.Notifications;
				// The success code is read from the notifications with .Value, so a success status
				// must carry a code.
				return new PlausibilityResultSuccess(endReceiver, LoginData.FromModel(success), scn.Code.Value, scn);
			}
			else if (source is Sb.IPlausibilityDelayed)
			{
				var delayed = source as Sb.IPlausibilityDelayed;
				return new PlausibilityResultDelayed(endReceiver, delayed.EndUserInformation);
			}
			else
			{
				// A status of any other type throws, and this happens only when the sequence is
				// enumerated.
				throw new NotImplementedException();
			}
		}

		private readonly EndReceiver endReceiver;
	}
}

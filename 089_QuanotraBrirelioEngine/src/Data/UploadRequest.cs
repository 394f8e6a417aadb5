/*
 * An upload request message in engine form, carrying the test-case flag, the substitution and the
 * end receiver. FromModel builds it from the model request. GetSubstitutionModel and
 * SetSubstitutionModel convert the substitution from the model to engine form and back.
 */
using System;
using System.IO;
using System.Linq;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public sealed class UploadRequest : Message
	{
		public UploadRequest(string id, DateTime date, FileInfo soapFile, bool isTestCase, ISubstitution substitution, EndReceiver endReceiver)
			: base(id, date, soapFile)
		{
			this.isTestCase = isTestCase;
			this.substitution = substitution;
			this.endReceiver = endReceiver;
		}

		public bool IsTestCase
		{
			get
			{
				return this.isTestCase;
			}
		}

		public ISubstitution Substitution
		{
			get
			{
				return this.substitution;
			}
		}

		public EndReceiver EndReceiver
		{
			get
			{
				return this.endReceiver;
			}
		}

		public static UploadRequest FromModel(Sb.UploadRequest source, FileInfo soapFile)
		{
			var requestContext = source.RequestContext;
			var substitution = UploadRequest.GetSubstitutionModel(source);

			// Single throws unless the request has exactly one processed receiver.
			var receiver = source.ProcessedReceivers().Single();
			var endReceiver = EndReceiver.FromModel(receiver);

			// A TestCase value that is absent in the request context counts as false.
			return new UploadRequest
			(
				requestContext.RequestId,
				requestContext.TransmissionDate,
				soapFile,
				requestContext.TestCase ?? false,
				substitution,
				endReceiver
			);
		}

		public static ISubstitution GetSubstitutionModel(Sb.UploadRequest source)
		{
			var value = source.Substitution;

			// No substitution in the model gives a null engine substitution, rather than an
			// exception.
			if (value != null)
			{
				return Data.Substitution.FromModel(value);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// This is the reverse of GetSubstitutionModel: null clears the model field, and any other
		/// value is written back through ToSubstitutionModel.
		/// </summary>
		public static void SetSubstitutionModel(Sb.UploadRequest source, ISubstitution value)
		{
			if (value == null)
			{
				source.Substitution = null;
				return;
			}
			source.Substitution = value.ToSubstitutionModel();
		}

		private readonly bool isTestCase;
		private readonly ISubstitution substitution;
		private readonly EndReceiver endReceiver;
	}
}

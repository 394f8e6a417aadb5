/*
 * Upload message that adds, to the base id, date and SOAP file, flags for a test case and for
 * skipping data release, a substitution and a target end receiver.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
	using System;
	using System.IO;

	public sealed class UploadRequest : Message
	{
		/// <summary>
		/// id, date and soapFile go to the Message base constructor, then the flags and references
		/// are stored as passed, null included.
		/// </summary>
		public UploadRequest(
			string id, DateTime date, FileInfo soapFile, bool isTestCase, bool skipDataRelease, Substitution substitution,
			EndReceiver endReceiver)
			: base(id, date, soapFile)
		{
			this.isTestCase = isTestCase;
			this.skipDataRelease = skipDataRelease;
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

		public bool SkipDataRelease
		{
			get
			{
				return this.skipDataRelease;
			}
		}

		public Substitution Substitution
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

		private readonly bool isTestCase;
		private readonly bool skipDataRelease;
		private readonly Substitution substitution;
		private readonly EndReceiver endReceiver;
	}
}

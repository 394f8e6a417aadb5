/*
 * An upload response message in engine form. FromModel takes the response id, transmission date
 * and declaration id from the response context and the job key from the response itself.
 */
using System;
using System.IO;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public sealed class UploadResponse : Message
	{
		public UploadResponse(string id, DateTime date, FileInfo soapFile, string declarationId, string jobKey)
			: base(id, date, soapFile)
		{
			this.declarationId = declarationId;
			this.jobKey = jobKey;
		}

		public string DeclarationId
		{
			get
			{
				return this.declarationId;
			}
		}

		public string JobKey
		{
			get
			{
				return this.jobKey;
			}
		}

		/// <summary>
		/// The soap file is not read here; it is only stored with the message.
		/// </summary>
		public static UploadResponse FromModel(Sb.UploadResponse source, FileInfo soapFile)
		{
			var resp = source.ResponseContext;

			return new UploadResponse
			(
				resp.ResponseId,
				resp.TransmissionDate,
				soapFile,
				resp.DeclarationId,
				source.JobKey
			);
		}

		private readonly string declarationId;
		private readonly string jobKey;
	}
}

/*
 * Engine-side download request message. FromModel copies the request id and transmission date from
 * the model's request context and attaches the given SOAP file.
 */
using System;
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{

	public sealed class DownloadRequest
		: Message
	{
		public DownloadRequest(string id, DateTime date, System.IO.FileInfo soapFile)
			: base (id, date, soapFile)
		{

		}

		public static DownloadRequest FromModel(Quanotra.Brirelio.Model.DownloadRequest source, System.IO.FileInfo soapFile)
		{
			var context = source.RequestContext;
			return new DownloadRequest(context.RequestId, context.TransmissionDate, soapFile);
		}

		
	}

}

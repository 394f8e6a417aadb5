/*
 * A message record with an id, a date and a SOAP file, adding nothing to Message.
 */
using System;
using System.IO;

namespace Quanotra.Brirelio3.Engine.Data
{
	public sealed class DownloadRequest : Message
	{
		public DownloadRequest(String id, DateTime date, FileInfo soapFile)
			: base(id, date, soapFile)
		{
		}
	}
}

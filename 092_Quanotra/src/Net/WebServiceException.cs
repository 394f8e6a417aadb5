/*
 * Wraps a failed HTTP call and keeps its message, inner exception and the error body, which is
 * null when no response arrived.
 */
using System;
using System.Net;
using Quanotra.Diagnostics;

namespace Quanotra.Net
{
	public sealed class WebServiceException : Exception
	{
		public WebServiceException(string response, WebException innerException)
			: base (innerException.Message, innerException)
		{
			this.response = response;
		}

		public string Response
		{
			get { return this.response; }
		}

		private readonly string response;
	}
}

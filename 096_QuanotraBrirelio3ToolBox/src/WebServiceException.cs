/*
 * Thrown by WebService.Call; it keeps the server's error body beside the original WebException, or
 * null when no response arrived.
 */
using System;
using System.Net;

namespace Quanotra.Brirelio3.ToolBox
{
	public sealed class WebServiceException : Exception
	{
		public WebServiceException(string message, string response, WebException innerException) : base (message, innerException)
		{
			this.response = response;
		}

		public string Response
		{
			get
			{
				return this.response;
			}
		}

		private readonly string response;
	}
}

using System;
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	/// <summary>
	/// Represents a message that was sent or received via an XML web service.
	/// </summary>
	public abstract class Message
	{
		/// <summary>
		/// Stores the values without checking them, so soapFile may point to a file that does not
		/// exist.
		/// </summary>
		public Message(string id, DateTime date, System.IO.FileInfo soapFile)
		{
			this.id = id;
			this.date = date;
			this.soapFile = soapFile;
		}

		/// <summary>
		/// Gets the id of the message.
		/// </summary>
		/// <value>The id of the message.</value>
		public string Id
		{
			get
			{
				return this.id;
			}
		}

		/// <summary>
		/// Gets the date of the message.
		/// </summary>
		/// <value>The date of the message.</value>
		public DateTime Date
		{
			get
			{
				return this.date;
			}
		}

		/// <summary>
		/// Gets the file information for the SOAP envelope that contains this message.
		/// </summary>
		/// <value>The SOAP file.</value>
		public System.IO.FileInfo SoapFile
		{
			get
			{
				return this.soapFile;
			}
		}


		private readonly string id;
		private readonly DateTime date;
		private readonly System.IO.FileInfo soapFile;
	}
}

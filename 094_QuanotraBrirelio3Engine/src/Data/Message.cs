/*
 * Base record for exchanged messages: an id, a date and the SOAP file the message came from. All
 * three are set once in the constructor.
 */
using System;
using System.IO;

namespace Quanotra.Brirelio3.Engine.Data
{
    public abstract class Message
    {
        public Message(String id, DateTime date, FileInfo soapFile)
        {
            this.id = id;
            this.date = date;
            this.soapFile = soapFile;
        }

        public String Id
        {
            get
            {
                return this.id;
            }
        }

        public DateTime Date
        {
            get
            {
                return this.date;
            }
        }

		/// <summary>
		/// The file is kept as given, so whether it exists is checked only by its users.
		/// </summary>
		public FileInfo SoapFile
		{
			get
			{
				return this.soapFile;
			}
		}

        readonly String id;
        readonly DateTime date;
        readonly FileInfo soapFile;
    }
}

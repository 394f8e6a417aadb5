/*
 * Settings for reading CSV text, defaulting to semicolon fields and UTF-8; only the separator's
 * first character is used when splitting rows.
 */
namespace Quanotra.XGen
{
	using System.Text;
	
	public sealed class CsvFormat
	{
		public CsvFormat()
		{
			this.FieldSeparator     = ";";
			this.MultilineSeparator = "\n";
			this.Encoding           = Encoding.UTF8;
		}


		public string						FieldSeparator
		{
			get;
			set;
		}

		public string						MultilineSeparator
		{
			get;
			set;
		}

		public Encoding						Encoding
		{
			get;
			set;
		}
	}
}

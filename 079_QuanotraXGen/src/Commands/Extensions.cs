using System.IO;

namespace Quanotra.XGen.Commands
{
	static class Extensions
	{
		/// <summary>
		/// Writes nothing unless a log folder was defined; the file is named after the RequestId
		/// with ".info".
		/// </summary>
		public static void Save(this Quanotra.Brirelio.TransmissionReport report)
		{
			if (BrirelioOption3Command.HasBrirelioLogPath)
			{
				string reportFile = Path.Combine (BrirelioOption3Command.BrirelioLogPath, report.RequestId + ".info");
				report.Save (reportFile);
			}
		}

		/// <summary>
		/// Writes nothing unless a report file was defined.
		/// </summary>
		public static void Save(this HtmlReport report)
		{
			if (BrirelioOption4Command.HasReportFile)
			{
				report.Save (BrirelioOption4Command.ReportFilePath);
			}
		}
	}
}

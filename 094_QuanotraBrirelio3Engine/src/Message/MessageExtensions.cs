/*
 * Builds typed message objects either from an XDocument already in memory or from an XML file on
 * disk. Each file-based getter passes a constructor lambda to the generic GetMessage, which loads
 * the file by its full path and hands the parsed document to that constructor. All file reads
 * therefore share one loading step, and the getters differ only in which message constructor runs.
 */
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	public static class MessageExtensions
	{
		/// <summary>
		/// Reads no file; the in-memory document goes straight to the message constructor.
		/// </summary>
		public static PingResponse ToPingResponse(this XDocument xDocument)
		{
			return new PingResponse(xDocument);
		}

		public static InteroperabilityCheckResponse ToInteroperabilityCheckResponse(this XDocument xDocument)
		{
			return new InteroperabilityCheckResponse(xDocument);
		}

		public static PingResponse GetPingResponse(this FileInfo file)
		{
			return file.GetMessage(x => new PingResponse(x));
		}

		public static InteroperabilityCheckResponse GetInteroperabilityCheckResponse(this FileInfo file)
		{
			return file.GetMessage(x => new InteroperabilityCheckResponse(x));
		}

		public static SalaryDeclarationRequest GetSalaryDeclarationRequest(this FileInfo file)
		{
			return file.GetMessage(x => new SalaryDeclarationRequest(x));
		}

		public static SalaryDeclarationResponse GetSalaryDeclarationResponse(this FileInfo file)
		{
			return file.GetMessage(x => new SalaryDeclarationResponse(x));
		}

		public static SalaryDeclarationContributionsRequest GetSalaryDeclarationContributionsRequest(this FileInfo file)
		{
			return file.GetMessage(x => new SalaryDeclarationContributionsRequest(x));
		}

		public static SalaryDeclarationContributionsResponse GetSalaryDeclarationContributionsResponse(this FileInfo file)
		{
			return file.GetMessage(x => new SalaryDeclarationContributionsResponse(x));
		}

		public static ContractSynchronizationRequest GetContractSynchronizationRequest(this FileInfo file)
		{
			return file.GetMessage(x => new ContractSynchronizationRequest(x));
		}

		public static ContractSynchronizationResponse GetContractSynchronizationResponse(this FileInfo file)
		{
			return file.GetMessage(x => new ContractSynchronizationResponse(x));
		}

		public static ContractSynchronizationResultRequest GetContractSynchronizationResultRequest(this FileInfo file)
		{
			return file.GetMessage(x => new ContractSynchronizationResultRequest(x));
		}

		public static ContractSynchronizationResultResponse GetContractSynchronizationResultResponse(this FileInfo file)
		{
			return file.GetMessage(x => new ContractSynchronizationResultResponse(x));
		}

		/// <summary>
		/// The load runs synchronously on every call, with no caching. A missing file raises
		/// FileNotFoundException and malformed content raises XmlException to the caller, unlike
		/// the string check for salary-declaration faults, which swallows XmlException.
		/// </summary>
		private static T GetMessage<T>(this FileInfo file, System.Func<XDocument, T> constructor)
			where T : AbstractMessage
		{
			var data = XDocument.Load(file.FullName);
			return constructor(data);
		}
	}
}

/*
 * Extension methods on FileInfo that read a whole XML file into an XDocument and wrap it in a
 * message type by passing the document to that type's constructor. Each public method differs only
 * in the constructor lambda it hands to GetMessage. The file is read synchronously on every call
 * with no caching, and any I/O or XML parsing exception from XDocument.Load reaches the caller
 * unchanged.
 */
using Quanotra.Brirelio.Model;
using System;
using System.Xml.Linq;
using System.IO;

namespace Quanotra.Brirelio.Engine.Message
{
	public static class MessageExtensions
	{
		#region Public methods
		public static DeclareSalary GetSalaryDeclarationRequest(this FileInfo file)
		{
			return file.GetMessage(x => new DeclareSalary(x));
		}
		
		public static DeclareSalaryResponse GetSalaryDeclarationResponse(this FileInfo file)
		{
			return file.GetMessage(x => new DeclareSalaryResponse(x));
		}
		
		public static GetStatusFromDeclareSalaryResponse GetSalaryDeclarationStatusResponse(this FileInfo file)
		{
			return file.GetMessage(x => new GetStatusFromDeclareSalaryResponse(x));
		}
		
		public static GetResultFromDeclareSalary GetSalaryDeclarationContributionsRequest(this FileInfo file)
		{
			return file.GetMessage(x => new GetResultFromDeclareSalary(x));
		}
		
		public static GetResultFromDeclareSalaryResponse GetSalaryDeclarationContributionsResponse(this FileInfo file)
		{
			return file.GetMessage(x => new GetResultFromDeclareSalaryResponse(x));
		}
		
		public static SynchronizeContract GetContractSynchronizationRequest(this FileInfo file)
		{
			return file.GetMessage(x => new SynchronizeContract(x));
		}
		
		public static SynchronizeContractResponse GetContractSynchronizationResponse(this FileInfo file)
		{
			return file.GetMessage(x => new SynchronizeContractResponse(x));
		}
		
		public static GetStatusFromSynchronizeContractResponse GetContractSynchronizationStatusResponse(this FileInfo file)
		{
			return file.GetMessage(x => new GetStatusFromSynchronizeContractResponse(x));
		}
		
		public static GetResultFromSynchronizeContract GetContractSynchronizationResultRequest(this FileInfo file)
		{
			return file.GetMessage(x => new GetResultFromSynchronizeContract(x));
		}
		
		public static GetResultFromSynchronizeContractResponse GetContractSynchronizationResultResponse(this FileInfo file)
		{
			return file.GetMessage(x => new GetResultFromSynchronizeContractResponse(x));
		}
		#endregion

		#region Private methods
		/// <summary>
		/// The SdService constraint restricts results to message types; adding another message
		/// needs only a new public method that passes its constructor here.
		/// </summary>
		private static T GetMessage<T>(this FileInfo file, Func<XDocument, T> constructor) where T : SdService
		{
			var doc = XDocument.Load(file.FullName);
			return constructor(doc);
		}
		#endregion
	}
}

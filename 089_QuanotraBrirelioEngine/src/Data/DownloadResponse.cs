/*
 * Engine-side download response message. FromModel takes the response id and transmission date
 * from the response context and converts the model salary result through SalaryResult.FromModel.
 */
using System;
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{

	public sealed class DownloadResponse
		: Message
	{
		public DownloadResponse(string id, DateTime date, System.IO.FileInfo soapFile, SalaryResult salaryResult)
			: base (id, date, soapFile)
		{
			this.salaryResult = salaryResult;
		}

		/// <summary>
		/// Gets the result of the salary declaration (success/failure).
		/// </summary>
		/// <value>The result of the salary declaration (success/failure).</value>
		public SalaryResult SalaryResult
		{
			get
			{
				return this.salaryResult;
			}
		}

		public static DownloadResponse FromModel(Quanotra.Brirelio.Model.DownloadResponse source, System.IO.FileInfo soapFile)
		{
			var context = source.ResponseContext;
			// SalaryResult.FromModel picks the concrete result subclass from the model status and
			// throws NotImplementedException for a status type it does not handle.
			return new DownloadResponse(context.ResponseId, context.TransmissionDate, soapFile, Data.SalaryResult.FromModel(source.SalaryResult));
		}


		
		private readonly SalaryResult salaryResult;
	}



}

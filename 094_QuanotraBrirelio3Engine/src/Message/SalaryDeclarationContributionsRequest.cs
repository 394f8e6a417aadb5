/*
 * Defines the download request whose root element is the get-contributions-from-declare-salary
 * tag, built either from its parts or from an existing XML document.
 */
using Quanotra.Brirelio3.Engine.Data;
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	public sealed class SalaryDeclarationContributionsRequest
		: AbstractDownloadRequest
	{
		/// <summary>
		/// Passes the same root tag that XmlRootName returns, so a built request and a parsed one
		/// agree.
		/// </summary>
		public SalaryDeclarationContributionsRequest(XElement xmlRequestContext, string requestId, DateTime transmissionTime, CredentialData credentialData, Insurance insurance)
			: base(XmlTags.SDST.GetContributionsFromDeclareSalary, xmlRequestContext, requestId, transmissionTime, credentialData, insurance)
		{ }

		public SalaryDeclarationContributionsRequest(XDocument data)
			: base(data)
		{ }

		protected override XName XmlRootName
		{
			get
			{
				return XmlTags.SDST.GetContributionsFromDeclareSalary;
			}
		}
	}
}

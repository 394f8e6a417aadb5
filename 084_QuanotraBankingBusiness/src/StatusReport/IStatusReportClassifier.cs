/*
 * Declares how a set of files is sorted into one file classification, using the user's
 * configuration and the known payment file definitions.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Model.Payment;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.StatusReport
{
	public interface IStatusReportClassifier
	{
		public IFileClassification Classify(IUserConfig config, IEnumerable<IFile> files, IEnumerable<IPaymentFileDefinition> definitions);
	}
}

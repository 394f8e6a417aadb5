/*
 * Contract for parsing a DTA file, using a user configuration, into a string paired with atomic
 * payments.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Dta
{
	public interface IDtaParser
	{
		Tuple<string, IEnumerable<IAtomicPayment>> Parse(IUserConfig config, IFile dtaFile);
	}
}

/*
 * A message record that also carries the salary result returned by a download. Callers cast this
 * result to SalaryResultSuccess.
 */
using System;
using System.IO;

namespace Quanotra.Brirelio3.Engine.Data
{
    public sealed class DownloadResponse : Message
    {
        public DownloadResponse(String id, DateTime date, FileInfo soapFile, SalaryResult salaryResult)
            : base(id, date, soapFile)
        {
            this.salaryResult = salaryResult;
        }

        public SalaryResult SalaryResult
        {
            get
            {
                return this.salaryResult;
            }
        }

        readonly SalaryResult salaryResult;
    }
}

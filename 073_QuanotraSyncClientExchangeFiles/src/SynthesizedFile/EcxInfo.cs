/*
 * Immutable entry of a short index file, holding a file name, code, period, timestamp, index, lock
 * value, status and removal flag. Index -1 marks an entry with no index yet, which
 * ShortFileWriter.WriteText and MergeEcxInfo.Merge number. The class does not override Equals, so
 * List.Contains and dictionary keys compare instances by reference.
 */
using System;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;

namespace Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile
{
	public class EcxInfo
	{
		public EcxInfo(
		    string fileName,
		    long code = 0,
		    DateRange range = default(DateRange),
		    DateTime dateTime = default(DateTime),
		    int index = -1,
		    int lockValue = 0,
		    FileStatus status = FileStatus.Sent,
		    bool remove = false
		)
		{
			Index     = index;
			FileName  = fileName;
			Code      = code;
			DateTime  = dateTime;
			Range     = range;
			LockValue = lockValue;
			Status    = status;
			Remove    = remove;
		}

		public int Index { get; }

		public string FileName { get; }

		public long Code { get; }

		public DateTime DateTime { get; }

		public DateRange Range { get; }

		public int LockValue { get; }

		public FileStatus Status { get; }

		public bool Remove { get; }

		public EcxInfo With(
		    FileStatus? status = null,
		    long?       code   = null,
		    string      fileName = null
		)
		{
			var realStatus   = status ?? Status;
			var realCode     = code ?? Code;
			var realFileName = fileName ?? FileName;

			// Null arguments keep the current value. If nothing changes, the same instance is
			// returned; otherwise a copy is made with the other fields unchanged.
			if (Status == realStatus && Code == realCode && FileName.Equals(realFileName))
			{
				return this;
			}

			return new EcxInfo(
			    realFileName,
			    realCode,
			    Range,
			    DateTime,
			    Index,
			    LockValue,
			    realStatus,
			    Remove
			);
		}
	}
}

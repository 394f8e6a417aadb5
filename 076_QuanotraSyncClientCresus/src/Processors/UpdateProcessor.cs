/*
 * Builds the CRP entry lists used to write exchange files. GetCrpInfos reads the folder's long
 * files, takes the unique value and timestamp from the first one, and turns every Cre and Mch
 * folder into an entry request. GetAllCrpInfos gives each request a fresh code and resolves it in
 * one of two ways: from a date range through GetCrps, or from a folder through ExtractCrpInfo. The
 * link names ExtractCrpInfo uses come from GetLinkName and GetRelativePath.
 */
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;

using Quanotra.Sync.Client.ExchangeFiles;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using static Quanotra.Sync.Client.ExchangeFiles.ExchangeFileCheck;
using static Quanotra.Sync.Storage.InternalFolder;
using Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using static Quanotra.Utility.Trace;

using FileInfo = Quanotra.Mandate.Model.Structure.FileInfo;

namespace Quanotra.Sync.Client.Cresus.Processors
{
	public class UpdateProcessor
	{
		public static List<EcxInfo> GetCrpInfos(IEnumerable<MachineInfo> machines, FolderInfo cresusFolder, string mandateId, Utility.IO.Model.FileSystem.IFileSystem fileSystem, out long uniqueValue, out DateTime dateTime)
		{
			Dictionary<string, DateRange> longFiles = GetLongFiles(cresusFolder, fileSystem);
			(DateTime, long) values = ExtractLongInfos(longFiles.Keys);
			dateTime = values.Item1;
			uniqueValue = values.Item2;
			List<(string, DateRange, string, FolderInfo, FolderInfo, string)> crpFiles = new List<(string, DateRange, string, FolderInfo, FolderInfo, string)>();
			
			IEnumerable<FolderInfo> foldersToProcess = machines.SelectMany(f => f.Folders).Where(f => f.ProcessorType == ProcessorType.Cre || f.ProcessorType == ProcessorType.Mch);

			foreach (FolderInfo folder in foldersToProcess)
			{
				// Only the folder, the Cresus folder and the mandate id are filled in, because the
				// false flag below sends each entry to ExtractCrpInfo, which ignores the names and
				// the range.
				crpFiles.Add((null, default, null, folder, cresusFolder, mandateId));
			}
			return GetAllCrpInfos(longFiles, crpFiles, false);
		}

		public static (DateTime, long) ExtractLongInfos(IEnumerable<string> longFiles)
		{
			DateTime ticks = DateTime.Now;
			// The mask keeps only the bits it sets, so the fallback is non-negative and at most
			// 0x2FFFFFFF; the first long file's values replace it when any long file exists.
			long index = DateTime.Now.Ticks & 0x2FFFFFFF;
			if (longFiles.Count() > 0)
			{
				LongFileReader.ReadLongFileValues(longFiles.First(), out index, out ticks);
			}
			return (ticks, index);
		}

		public static string GetRelativePath(string origin, string destination)
		{
			char[] separators = { '\\', '/' };
			string[] originSplit = origin.Split(separators);
			string[] destSplit = destination.Split(separators);

			if (!originSplit[0].Equals(destSplit[0]))
			{
				// Different first segments where either one is a drive letter, such as "C:" and
				// "D:", have no relative path, so the destination is returned whole.
				if (IsDriveLetter(originSplit[0]) || IsDriveLetter(destSplit[0]))
				{
					return destination;
				}
			}

			int index = 0;
			// For example, "C:\a\b" to "C:\a\c\d" stops at index 2, giving one ".." then "c" and
			// "d", so the result is "..\c\d". Paths that match segment by segment give an empty
			// string.
			while (originSplit[index] == destSplit[index])
			{
				index++;
				if (index == originSplit.Count() || index == destSplit.Count())
				{
					break;
				}
			}

			List<string> toSum = new List<string>();

			int toDown = originSplit.Length - index;
			for (int i = 0; i < toDown; i++)
			{
				toSum.Add("..");
			}

			toSum.AddRange(destSplit.Skip(index));
			string result = string.Join("\\", toSum.ToArray());
			WriteLine(string.Format("-> Sync.UpdateProcessor(relative path {0} between {1} and {2})", result, origin, destination));
			return result;
		}

		public static IEnumerable<EcxInfo> GetCrps(DateRange crpRange, Dictionary<string, DateRange> longFiles, string creName, long code)
		{
			List<EcxInfo> result = new List<EcxInfo>();
			// Each long file overlapping the range yields one entry carrying the exchange code
			// read from that file; with no overlap, a single entry uses the generated code.
			if (HasLongFileForRange(crpRange, longFiles, out IEnumerable<string> overlapped))
			{
				foreach (string lf in overlapped)
				{
					long exchangeCode = LongFileReader.ReadExchangeCodeValue(lf);
					EcxInfo info = new EcxInfo(creName, exchangeCode, crpRange, default, -1, 0, FileStatus.Nominal, false);
					result.Add(info);
				}
			}
			else
			{
				EcxInfo info = new EcxInfo(creName, code, crpRange, default, -1, 0, FileStatus.Nominal, false);
				result.Add(info);
			}
			return result;
		}

		public static List<EcxInfo> GetAllCrpInfos(Dictionary<string, DateRange> longFiles, IEnumerable<(string, DateRange, string, FolderInfo, FolderInfo, string)> crpFiles, bool fromGestionPE)
		{
			List<EcxInfo> result = new List<EcxInfo>();
			HashSet<long> codes = new HashSet<long>();
			foreach ((string filesNames, DateRange dRange, string creName, FolderInfo folder, FolderInfo cresusFolder, string mandateId) in crpFiles)
			{
				long code;
				// Codes come from the clock, masked as in ExtractLongInfos, and the loop retries
				// until the value differs from every code already handed out.
				do
				{
					code = DateTime.Now.Ticks & 0x2FFFFFFF;
				} while (codes.Contains(code));
				codes.Add(code);

				IEnumerable<EcxInfo> localDateCrpInfos = null;
				if (fromGestionPE)
				{
					localDateCrpInfos = GetCrps(dRange, longFiles, creName, code);
				}
				else
				{
					localDateCrpInfos = ExtractCrpInfo(folder, cresusFolder, longFiles, code, mandateId);
				}
				// Codes read from long files are also reserved, so later generated codes cannot
				// reuse them.
				foreach (EcxInfo c in localDateCrpInfos)
				{
					codes.Add(c.Code);
				}
				result.AddRange(localDateCrpInfos);
			}
			WriteLine(string.Format("-> Sync.UpdateProcessor(crpInfos {0} on mandate)", result));
			return result;
		}

		private static bool IsDriveLetter(string path)
		{
			return path.Length == 2 && path.EndsWith(":");
		}

		public static IEnumerable<EcxInfo> ExtractCrpInfo(FolderInfo folder, FolderInfo info, Dictionary<string, DateRange> longFiles, long code, string mandateId)
		{
			// Alone folders point straight at their folder under the mandate's exchange area with
			// code 0, skipping the long-file lookup.
			if (folder.AttachState == AttachState.Alone)
			{
				string crsyncFolderName = CrsyncName + @"\" + mandateId + @"\" + ExchangeName;
				string aloneCrpFolderName = crsyncFolderName + @"\" + folder.Id + @"\" + folder.FullName;
				EcxInfo ecxInfo = new EcxInfo(aloneCrpFolderName, 0, folder.DateRange, default, -1, 0, FileStatus.Nominal, true);
                var tmpEcxInfo = new List<EcxInfo>() { ecxInfo };
                return tmpEcxInfo;
			}

			string linkName = GetLinkName(folder, info, mandateId);
			return GetCrps(folder.DateRange, longFiles, linkName, code);
		}

		private static string GetLinkName(FolderInfo remoteFolder, FolderInfo localFolder, string mandateId)
		{
			string crsyncFolderName = CrsyncName + @"\" + mandateId + @"\" + ExchangeName;
			string linkName = crsyncFolderName + @"\" + remoteFolder.Id + @"\" + remoteFolder.FullName;
			// Linked folders use the path from the local folder to the remote one, or the bare
			// name when the two paths match segment by segment.
			if (remoteFolder.AttachState == AttachState.Linked)
			{
				string relative = GetRelativePath(localFolder.Path, remoteFolder.Path);
				if (string.IsNullOrEmpty(relative))
				{
					linkName = remoteFolder.FullName;
				}
				else
				{
					linkName = relative + @"\" + remoteFolder.FullName;
				}
			}

			return linkName;
		}
	}
}

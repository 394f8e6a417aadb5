/*
 * Creates or updates the short index file for a data file, looked up in a destination folder. The
 * ProcessorType picks the extension and generator: Fac uses .ecf with EcfGenerator, Salx uses .ecs
 * with EcsGenerator, and Cre and Mch share .ecc with EccGenerator. EccGenerator gets the three
 * per-type dictionaries instead of crpInfo. If the folder search through IFileSystem finds no
 * file, GenerateEcx is called; otherwise the first match goes to UpdateEcx through an exclusive
 * stream. A static lock makes every call in the process run one at a time.
 */
using System.Collections.Generic;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Sync.Client.Exception;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using Quanotra.Utility.IO.Model.FileSystem;
using System;
using System.Collections;
using System.IO;

namespace Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile
{
	public class EcxManager
	{
		public EcxManager(
		    ProcessorType                cresusExtension,
		    string                       cresusFile,
		    string                       destinationPath,
		    Dictionary<EcxInfo, string>  ecfInfo,
		    Dictionary<EcxInfo, string>  ecsInfo,
		    Dictionary<EcxInfo, string>  ecbInfo,
		    IReadOnlyList<EcxInfo>       crpInfo,
		    DateRange                    crpRange,
		    long                         uniqueValue,
		    DateTime                     dateTime,
		    IFileSystem                  fileSystem)
		{
			this.path      = destinationPath;
			this.ecfInfo   = ecfInfo;
			this.ecsInfo   = ecsInfo;
			this.ecbInfo   = ecbInfo;
			this.crpInfo   = crpInfo;

			this.cresusExtension = cresusExtension;
			this.cresusFile      = cresusFile;
			this.mainRange       = crpRange;
			this.uniqueValue     = uniqueValue;
			this.dateTime        = dateTime;
			this.fileSystem      = fileSystem;
		}


		/// <summary>
		/// Writes the short index file of the data file, or updates the existing one.
		/// </summary>
		public void EcxFile()
		{
			// Because _locker is static, calls on different instances are serialized too, so two
			// managers cannot read and rewrite an index file at the same time.
			lock (_locker)
			{
				this.GetShortFileAndGenerator(out var ecxFiles, out var generator);
				this.GenerateOrUpdateShortFile(ecxFiles.FirstOrDefault(), this.cresusFile, generator);
			}
		}

		private void GetShortFileAndGenerator(out IEnumerable<string> ecxFiles, out IEcxGenerator generator)
		{
			var x = this.cresusFile;

			switch (this.cresusExtension)
			{
				case ProcessorType.Fac:
					x += ".ecf";
					// cresusFile plus the extension is the search pattern, so only an index file
					// named after the data file is found, in the top folder only.
					ecxFiles = this.fileSystem.GetFiles(this.path, x, SearchOption.TopDirectoryOnly);
					generator  = new EcfGenerator(this.cresusFile, this.path, this.crpInfo, this.mainRange);
					break;

				case ProcessorType.Salx:
					x += ".ecs";
					ecxFiles = this.fileSystem.GetFiles(this.path, x, SearchOption.TopDirectoryOnly);
					generator  = new EcsGenerator(this.cresusFile, this.path, this.crpInfo, this.mainRange);
					break;

				case ProcessorType.Cre:
				case ProcessorType.Mch:
				{
					x += ".ecc";
					ecxFiles = this.fileSystem.GetFiles(this.path, x, SearchOption.TopDirectoryOnly);
					generator      = new EccGenerator(this.path, this.ecfInfo, this.ecsInfo, this.ecbInfo, this.mainRange);
					break;
				}

				default:
					// Any other processor type is rejected before the file system is touched.
					throw new Quanotra.Sync.Client.Exception.SyncException("ProcessorType invalid");
			}
		}

		private void GenerateOrUpdateShortFile(string ecxPath, string cresusPath, IEcxGenerator generator)
		{
			if (string.IsNullOrEmpty(ecxPath))
			{
				generator.GenerateEcx(cresusPath, this.uniqueValue, this.dateTime);
			}
			else
			{
				// A locked index file is left as it is, with no error. FileShare.None keeps other
				// handles out while the generator rewrites the file, and the stream closes when
				// UpdateEcx returns.
				if (!ExchangeFileCheck.IsFileLocked(ecxPath))
				{
					using (var ecxStream = File.Open(ecxPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
					{
						generator.UpdateEcx(ecxStream, ecxPath);
					}
				}
			}
		}
		

		private readonly string                       path;
		private readonly string                       cresusFile;
		private readonly ProcessorType                cresusExtension;
		private readonly IReadOnlyList<EcxInfo>       crpInfo;
		private readonly Dictionary<EcxInfo, string>  ecfInfo;
		private readonly Dictionary<EcxInfo, string>  ecsInfo;
		private readonly Dictionary<EcxInfo, string>  ecbInfo;
		private readonly DateRange                    mainRange;
		private readonly long                         uniqueValue;
		private readonly DateTime                     dateTime;
		private          IFileSystem                  fileSystem;

		private static readonly object _locker    = new object();
	}
}

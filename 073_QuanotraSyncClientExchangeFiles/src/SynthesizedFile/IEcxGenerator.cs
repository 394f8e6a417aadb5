/*
 * Contract for index file generators: create a new file, or update an existing one through an open
 * stream.
 */
using System;
using System.IO;

namespace Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile
{
	public interface IEcxGenerator
	{
		void GenerateEcx(string cresusPath, long uniqueValue, DateTime dateTime);
		void UpdateEcx(Stream ecxStream, string ecxPath);
	}
}

/*
 * Pulls a JSON header out of a downloaded stream and applies it as file metadata; ForwardTo must
 * run, and the stream must finish, before SetFileMeta reads HeaderText.
 */
using Quanotra.Utility.Ioc;
using Quanotra.Utility.IO.Model;
using Quanotra.Utility.IO.Model.FileSystem;
using Newtonsoft.Json;

namespace Quanotra.Bucket.Agent.FileMeta
{
	public class FileMetaExtractor
	{
		private HeaderExtractor extractor;

		public IOutputStream ForwardTo(IOutputStream output)
		{
			this.extractor = new HeaderExtractor(output);
			return extractor;
		}

		public void SetFileMeta(IResolver resolver, string path)
		{
			var fileSystem = resolver.Resolve<IFileSystem>();
			var metaInfo = JsonConvert.DeserializeObject<FileMetaInfo>(extractor.HeaderText);
			fileSystem.SetFileMeta(path, metaInfo);
		}
	}
}

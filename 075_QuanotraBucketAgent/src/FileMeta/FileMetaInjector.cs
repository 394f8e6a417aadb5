/*
 * Reads a file's metadata and serializes it to JSON once, at construction. ForwardTo then returns
 * a HeaderInjector that wraps the given output and holds that JSON text.
 */
using Quanotra.Utility.Ioc;
using Quanotra.Utility.IO.Model;
using Quanotra.Utility.IO.Model.FileSystem;
using Newtonsoft.Json;

namespace Quanotra.Bucket.Agent.FileMeta
{
	public class FileMetaInjector
	{
		private readonly string header;
		private HeaderInjector injector;

		public FileMetaInjector(IResolver resolver, string path)
		{
			this.header = GetFileMeta(resolver, path);
		}

		public IOutputStream ForwardTo(IOutputStream output)
		{
			this.injector = new HeaderInjector(output, this.header);
			return this.injector;
		}

		private static string GetFileMeta(IResolver resolver, string path)
		{
			var fileSystem = resolver.Resolve<IFileSystem>();
			var metaInfo = fileSystem.GetFileMeta(path);
			return JsonConvert.SerializeObject(metaInfo);
		}
	}
}

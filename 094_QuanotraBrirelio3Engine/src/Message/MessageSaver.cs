/*
 * Caches one message tied to a fixed file and writes it back. GetMessage loads lazily on first
 * use, Load always rereads the file and replaces the cache, Save writes the cached document to the
 * same path, and ClearCache drops the instance so the next GetMessage rereads it.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	internal sealed class MessageSaver<T>
		where T : AbstractMessage
	{
		private readonly Func<XDocument, T> instanceCreator;
		private readonly FileInfo file;
		private T message;

		public MessageSaver(Func<XDocument, T> instanceCreator, FileInfo file)
			: this(instanceCreator, file, null)
		{ }

		public MessageSaver(Func<XDocument, T> instanceCreator, FileInfo file, T message)
		{
			this.instanceCreator = instanceCreator;
			this.file = file;
			this.message = message;
		}

		public FileInfo File
		{
			get
			{
				return file;
			}
		}

		public T GetMessage()
		{
			if (!IsLoaded())
			{
				Load();
			}
			return message;
		}

		public void Save()
		{
			if (!IsLoaded())
			{
				// Save never loads on its own, so a message must come from the constructor or a
				// prior load.
				throw new System.InvalidOperationException();
			}
			message.Data.Save(file.FullName);
		}

		public void Load()
		{
			var data = XDocument.Load(file.FullName);
			message = instanceCreator(data);
		}

		private bool IsLoaded()
		{
			return (message != null);
		}

		public void ClearCache()
		{
			message = null;
		}
	}
}

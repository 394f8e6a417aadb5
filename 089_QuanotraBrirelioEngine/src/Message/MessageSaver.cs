/*
 * Caches one message built from an XML file by a factory and writes it back. The factory is either
 * given directly or taken from an existing message's Factory. Load always rereads the file and
 * replaces the cache, GetMessage loads only when nothing is cached, and ClearCache makes the next
 * GetMessage reread. Save throws InvalidOperationException when nothing is cached.
 */
using Quanotra.Brirelio.Model;
using System;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Message
{
	sealed class MessageSaver<T> where T : SdService
	{
		#region Constructors
		public MessageSaver(FileInfo file, Func<XDocument, T> messageFactory)
		{
			this.file = file;
			this.messageFactory = messageFactory;
		}
		
		/// <summary>
		/// This constructor caches the given message at once, so Save works before any Load.
		/// </summary>
		public MessageSaver(FileInfo file, T message)
		{
			this.file = file;
			this.message = message;
			Func<XDocument, SdService> modelFactory = this.message.Factory;
			this.messageFactory = document => (T) modelFactory(document);
		}
		#endregion

		#region Public properties
		public FileInfo File
		{
			get
			{
				return this.file;
			}
		}
		#endregion
	
		#region Public methods
		public T Load()
		{
			var document = XDocument.Load(this.file.FullName);
			
			return this.message = this.messageFactory(document);
		}

		public void Save()
		{
			if (!this.IsLoaded())
			{
				throw new InvalidOperationException();
			}
			
			var document = this.message.Document;
			document.SaveNoBom(this.file.FullName);
		}

		public T GetMessage()
		{
			if (!this.IsLoaded())
			{
				this.Load();
			}
			
			return this.message;
		}
		
		public void ClearCache()
		{
			this.message = default(T);
		}
		#endregion

		#region Private methods
		bool IsLoaded()
		{
			return this.message != null;
		}
		#endregion

		#region Private fields
		readonly Func<XDocument, T> messageFactory;
		readonly FileInfo file;
		T message;
		#endregion
	}
}

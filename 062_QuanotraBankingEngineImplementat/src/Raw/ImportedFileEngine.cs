/*
 * Builds a table of imported files from "FilesImported" domain events, one row per file, keyed by
 * a SHA-256 hash of the file name followed by its content. OnEvent pulls each file out of the
 * event and hands all rows to InsertElements in a single call, while AddFiles stores nothing.
 */
using System;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.File;
using Quanotra.Banking.Engine.Implementation.Utils;
using Quanotra.Banking.Engine.Raw;

namespace Quanotra.Banking.Engine.Implementation.Raw
{
  internal class ImportedFileEngine : Engine, IImportedFileEngine
  {
    public ImportedFileEngine(IEngineProvider engineProvider, EngineContext context)
      : base(
        engineProvider,
        context,
        "ImportedFiles",
        "Identification")
    {
    }

    public override void Dispose()
    {
      //Nada
    }

    public override void OnEvent(string evtId, IDomainEvent evt)
    {
      //Nur Relevante Events behandeln
      if (evt.Type != "FilesImported")
        return;

      //Alle Fileinformationen aus dem Event extrahieren
      var fileinfos = (evt as IFilesImported).Files.Select(
          (tuple) =>
          {
            // Each row holds the hash id, the event's import date (the same for every file in the
            // event), the file name and the wrapped content.
            return (
                GenerateId(tuple.Item1, tuple.Item2),
                (evt as IFilesImported).ImportDate,
                tuple.Item1,
                FormatUtils.Instance.WrapByteArray(tuple.Item2));
          }
        );

      //Alle extrahierten Daten in die Datenbank eintragen
      this.InsertElements(fileinfos.ToArray());
    }

    public void AddFiles(IUserConfig config, params IFile[] files)
    {
      //Nada (Kann nur extern angefügt werden (dokuemnt://))
    }

    private string GenerateId(string fileName, byte[] content)
    {
      var hasher = InterfaceProvider.Provide<IHashEncoder>();
      // The UTF-8 name bytes come before the content bytes, so identical content under two names
      // gets two ids, while a repeated name and content pair gets the same id.
      return hasher.EncodeWithSha256(
          fileName.ToUTF8Bytes().Concat(content).ToArray()
        );
    }
  }
}

/*
 * Stores BV image files by emitting events. AddImages and DeleteImage check the element collection
 * and emit a creation or deletion event only when it would change something. GetImage and
 * ImageExists read the collection directly. OnEvent and Dispose do nothing here.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Engine.Implementation.Utils;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.File.Factories;
using System;
using System.Linq;

namespace Quanotra.Banking.Engine.Implementation.Bvr
{
    class BvImageEngine : Engine, Quanotra.Banking.Engine.Bvr.IBvImageEngine
    {
        public BvImageEngine(IEngineProvider engineProvider, EngineContext context)
            : base(engineProvider, context, "BvImages", "BvrId")
        {
        }



        public override void Dispose()
        {
            return;
        }



        public override void OnEvent(string evtId, IDomainEvent evt)
        {
            return;
        }



        public void AddImages(IUserConfig config, params IFile[] files)
        {
            // The extension is stripped before the existence check, so each file is looked up and
            // stored under the name WithoutExt yields, and files whose stripped name already
            // exists are dropped.
            var images = files
                .Select(f => f.WithoutExt())
                .Where(f => !this.ImageExists(config, f.FileName))
                .Select(f => new Tuple<string, byte[]>(f.FileName, f.Content))
                .ToArray();

            // No event is emitted when every file was already present or no file was passed.
            if (images.Count() > 0)
            {
                this.EmitEvent(config, EventFactory.BvImagesCreated(images));
            }
        }



        public void DeleteImage(IUserConfig config, string fileName)
        {
            if (this.ImageExists(config, fileName))
            {
                this.EmitEvent(config, EventFactory.BvImageDeleted(fileName));
            }
        }



        public IFile GetImage(IUserConfig config, string fileName)
        {
            var factory = InterfaceProvider.Provide<ISerializableFileFactory>();
            // GetElement yields the stored JSON, which the serializable file factory turns back
            // into a file.
            var json    = this.GetElement(fileName);

            return factory
                .CreateFromJson(json)
                .ToFile();
        }



        public bool ImageExists(IUserConfig config, string fileName)
        {
            return this.ElementExists(fileName);
        }
    }
}

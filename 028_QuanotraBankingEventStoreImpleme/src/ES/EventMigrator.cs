/*
 * Turns one stored JSON event body into zero or more domain events at the version the code
 * currently supports. Handle parses the body with the typed event factory and returns an empty
 * list for a null event or an ignored checkpoint. Other checkpoints are replaced by a
 * CheckpointRetrieved event after the stream's snapshot is unpacked. Every other event goes to
 * TryMigrate, which finds migrator classes by name through reflection and feeds their output back
 * into itself. When typed parsing fails, the body is read as a dynamic object and routed through
 * TryMigrateUnsupported and MigrateUnsupported instead. The migration context dictionary is handed
 * to every migrator created in one call chain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.EventStore.Exceptions;
using Quanotra.Banking.EventStore.Implementation.Events;
using Quanotra.Banking.EventStore.Implementation.ES.Migration;
using Quanotra.Banking.Model;
using Quanotra.Banking.Storage.Log;
using Newtonsoft.Json;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Base.Utils.Archive;

namespace Quanotra.Banking.EventStore.Implementation.ES
{
    class EventMigrator
    {
        /// <summary>
        /// Created on first access through Instance and then reused, so every caller shares one
        /// Deserializer.
        /// </summary>
        private static EventMigrator instance;

        public static EventMigrator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EventMigrator();
                }

                return instance;
            }
        }

        /// <summary>
        /// Untyped deserializer, used only on the fallback path when the typed factory cannot
        /// produce an event from a body.
        /// </summary>
        readonly IDeserializer Deserializer;

        private EventMigrator()
        {
            Deserializer = InterfaceProvider
                .Provide<IDeserializerFactory>()
                .Create();
        }

        /// <summary>
        /// evtStorePath and streamId are used only to locate the snapshot for a CheckpointTaken
        /// event. When ignoreCheckpointEvent is true, such events yield an empty list.
        /// </summary>
        public IEnumerable<IDomainEvent> Handle(IUserConfig config, string evtStorePath, string streamId, string body, Dictionary<string, object> migrationContext, bool ignoreCheckpointEvent)
        {
            var eventFactory = InterfaceProvider.Provide<IDomainEventFactory>();

            IDomainEvent evt = null;
            // Any exception thrown in this block is handled by the untyped path below, with the
            // raw body. That includes one rethrown from MigrateCheckpointTaken.
            try
            {
                evt = eventFactory.CreateFromJson(body);
                if (evt == null)
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::EventMigrator - Skipping null event (this could lead to potential problems)");
                    return new List<IDomainEvent>();
                }
                if (evt.Type == "CheckpointTaken")
                {
                    if (ignoreCheckpointEvent)
                    {
                        return new List<IDomainEvent>();//CheckpointTaken are ignored when replaying all events
                    }
                    else
                    {
                        return MigrateCheckpointTaken(evt as ICheckpointTaken, evtStorePath, streamId);
                    }
                }
            }
            catch (Exception ex)
            {
                //the deserialization can fail, because we can't deserialize an unknown version of an unknown type
                //the rest of the migration is fine, because we migrate by evoking migrators with the instance of an unknown evt version and then migrate the resulting event with the same mechanics as how all other (known) events are migrated
                //however, at this point, we can't deserialize the event into an IDomainEvent, because if the deserialize result is null, this won't work
                return TryMigrateUnsupported(config, body, migrationContext, ex);
            }

            // Reached only for a non-null event that is not CheckpointTaken.
            return TryMigrate(config, evt, body, migrationContext);
        }

        private IEnumerable<IDomainEvent> TryMigrate(IUserConfig config, IDomainEvent evt, string body, Dictionary<string, object> context)
        {

            // Reads the public static SupportedVersion field of the event class named by evt.Type
            // in DomainEvent's namespace. Example: Type "Foo" at Version 2 with SupportedVersion 4
            // creates migrator FooV2. If FooV2 emits Foo at version 3, the recursive call creates
            // FooV3. Its version-4 output is returned unchanged, which ends the recursion.
            var supportedVersion = (int)Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", typeof(DomainEvent).Namespace, evt.Type))
                .GetTypeInfo()
                .GetField("SupportedVersion", BindingFlags.Public | BindingFlags.Static)
                .GetValue(null);

            if (evt.Version == supportedVersion)
            {
                return new List<IDomainEvent>() { evt };
            }
            else if (evt.Version < supportedVersion)
            {
                //Need Migration
                var migratorName = Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0}.{1}V{2}", typeof(Migrator).Namespace, evt.Type, evt.Version));
                if (migratorName == null)
                    throw new EventStoreOperationException(string.Format("Migrator for event {0}, version {1} is not found", evt.Type, evt.Version));

                // The migrator class must have a constructor that takes the shared context
                // dictionary.
                var migrator = (Migrator)Activator.CreateInstance(migratorName, new object[] { context });

                try
                {
                    // ToList forces the recursive migration to run inside this try, so exceptions
                    // from nested calls reach the catch below. Nested calls pass a null body, so a
                    // NotImplementedException rethrows up to the outermost call from Handle. That
                    // call still holds the original JSON and retries it untyped.
                    return migrator
                    .Migrate(config, evt)
                    .SelectMany(newEvt => TryMigrate(config, newEvt, null, context))
                    .ToList();//La fonction TryMigrate génère des warnings mais en fait elle fonctionne qd même correctement. (Il s'agit des warnings sur le type Newtonsoft.Json.Linq.JToken)
                }
                catch (NotImplementedException ex)
                {
                    if (!string.IsNullOrWhiteSpace(body))
                    {
                        return TryMigrateUnsupported(config, body, context, ex);
                    }

                    throw;
                }
            }
            else
            {
                // Events written by a newer version are rejected rather than guessed at.
                throw new VersionException(string.Format(CultureInfo.InvariantCulture, "Version ({0}) of event {1} is newer than supported version ({2})", evt.Version, evt.Type, supportedVersion), VersionException.Errors.UnsupportedEventVersion);
            }
        }

        /// <summary>
        /// The original exception ex is kept as the inner exception when the body cannot be
        /// interpreted at all.
        /// </summary>
        private IEnumerable<IDomainEvent> TryMigrateUnsupported(IUserConfig config, string body, Dictionary<string, object> context, Exception ex)
        {
            //try to find a migrator for this event
            dynamic evt = Deserializer.Deserialize(body);
            // Without both Type and Version, no event class or migrator name can be built.
            if (evt.Type == null || evt.Version == null)
                throw new Exception("Could not deserialize event: " + body, ex);

            var evtType = Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0}.{1}", typeof(DomainEvent).Namespace, (string)(evt.Type)));
            // No event class by this name exists, so a migrator named after the old type is the
            // only remaining route.
            if (evtType == null)
            {
                return MigrateUnsupported(config, evt, context, false);
            }

            var version = (int)evtType
                .GetTypeInfo()
                .GetField("SupportedVersion", BindingFlags.Public | BindingFlags.Static)
                .GetValue(null);
            // The version already matches, so no migrator applies, and the typed parse failed
            // anyway.
            if (evt.Version == version)
                throw new Exception("Could not deserialize event: " + body, ex);

            if (evt.Version < version)
            {
                return MigrateUnsupported(config, evt, context, true);
            }
            else
            {
                var exceptionCode = VersionException.Errors.UnsupportedEventVersion;
                throw new VersionException(string.Format(CultureInfo.InvariantCulture, "Version ({0}) of event {1} is newer than supported version ({2})", evt.Version, evt.Type, version), exceptionCode);
            }
        }

        /// <summary>
        /// evtTypeExists only decides which exception is thrown when no "{Type}V{Version}" migrator
        /// class is found.
        /// </summary>
        private IEnumerable<IDomainEvent> MigrateUnsupported(IUserConfig config, dynamic evt, Dictionary<string, object> context, bool evtTypeExists)
        {
            var migratorName = Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0}.{1}V{2}", typeof(Migrator).Namespace, (string)(evt.Type), (int)(evt.Version)));
            if (migratorName == null)
            {
                if (evtTypeExists)
                {
                    throw new EventStoreOperationException(string.Format("Migrator for event {0}, version {1} is not found", evt.Type, evt.Version));
                }
                else
                {
                    var exceptionCode = EventStoreException.Errors.UnsupportedEvent;
                    throw new EventStoreException(string.Format(CultureInfo.InvariantCulture, "Event {0} is not supported or has been renamed/deleted and no migrator has been found", evt.Type), exceptionCode);
                }
            }

            var migrator = (Migrator)Activator.CreateInstance(migratorName, new object[] { context });

            // MigrateDynamic receives the dynamic object. Its results are cast to domain events
            // and pass through the typed TryMigrate, so they still climb to the supported version.
            return ((IEnumerable<IDomainEvent>)migrator.MigrateDynamic(config, evt))
                .SelectMany(newEvt => TryMigrate(config, newEvt, null, context))
                .ToList();//La fonction TryMigrate génère des warnings mais en fait elle fonctionne qd même correctement. (Il s'agit des warnings sur le type Newtonsoft.Json.Linq.JToken)
        }

        /// <summary>
        /// Unpacks the zip snapshot stored for streamId into a new temporary folder. Returns a
        /// single CheckpointRetrieved event carrying the checkpoint's model version and that folder
        /// path.
        /// </summary>
        private IEnumerable<IDomainEvent> MigrateCheckpointTaken(ICheckpointTaken evt, string evtStorePath, string streamId)
        {
            var fileSys = InterfaceProvider.Provide<IFileSystem>();
            var eventFactory = InterfaceProvider.Provide<IDomainEventFactory>() as DomainEventFactory;
            var archiver = InterfaceProvider.Provide<IArchiverFactory>().Create(ArchiveFormats.Zip);
            var checkpointFolderPath = fileSys.GetTemporaryFolder();

            try
            {
                using (var snapshotStream = evtStorePath.RetrieveSnapshot(streamId))
                {
                    archiver.Unarchive(snapshotStream, checkpointFolderPath);
                }

                return new List<IDomainEvent>() { eventFactory.CheckpointRetrieved(evt.ModelVersion, checkpointFolderPath) };
            }
            catch (Exception ex)
            {
                // A failure whose message contains "EOF in header" still yields the
                // CheckpointRetrieved event for the folder, even though unpacking did not
                // complete. Any other failure propagates to Handle.
                if (ex.Message.Contains("EOF in header"))
                {
                    return new List<IDomainEvent>() { eventFactory.CheckpointRetrieved(evt.ModelVersion, checkpointFolderPath) };
                }
                else
                {
                    throw;
                }
            }

        }
    }
}

/*
 * Starts the full service stack in process and drives it the way the shell does, with commands and
 * queries built from JSON strings. The constructor registers every layer and subscribes to the
 * service's response and result streams, collecting both into locked lists. Send builds a command
 * whose user config points at a fresh temporary data folder. Ending and Wait poll the lists until
 * a matching entry appears or a deadline passes. Each test begins from an empty data folder, and
 * Dispose tears the subscriptions, the service and the folder down.
 */
using System.Reactive.Linq;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Api.Responses.Types;
using Quanotra.Banking.Api.Results;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Implementation;
using Quanotra.Banking.Business.Implementation;
using Quanotra.Banking.Engine.Implementation;
using Quanotra.Banking.EventStore.Implementation;
using Quanotra.Banking.Infrastructure.Implementation;
using Quanotra.Banking.Model.Implementation;
using Quanotra.Banking.Storage.Implementation;
using Quanotra.Banking.Views.Implementation;
using Xunit;

namespace Quanotra.Banking.Api.Implementation.Tests
{
    /// <summary>
    /// The service as the shell joins it: every layer registered, commands and queries read from
    /// JSON, responses and results taken from the service's streams.
    /// </summary>
    public sealed class ServiceTests : IDisposable
    {
        /// <summary>
        /// Each test class instance gets its own temporary folder, which every command and query
        /// uses as its DataPath and which Dispose deletes.
        /// </summary>
        private readonly string DataPath = Directory.CreateTempSubdirectory().FullName;
        private readonly IService Service;
        private readonly List<IApiResponse> Responses = new List<IApiResponse>();
        private readonly List<IResult> Results = new List<IResult>();
        private readonly IDisposable Subscriptions;

        public ServiceTests()
        {
            // Every layer's initializer runs before the service factory is resolved, because the
            // service pulls implementations from all of them through InterfaceProvider.
            BaseInterfaceInitializer.Initialize();
            StorageInterfaceInitializer.Initialize();
            ModelInterfaceInitializer.Initialize();
            EventStoreInterfaceInitializer.Initialize();
            BusinessInterfaceInitializer.Initialize();
            ViewsInterfaceInitializer.Initialize();
            EngineInterfaceInitializer.Initialize();
            InfrastructureInterfaceInitializer.Initialize();
            ApiInterfaceInitializer.Initialize();

            Service = InterfaceProvider.Provide<IServiceFactory>().Create(Guid.NewGuid(), false, null, "exec", "query", "abortQuery");
            // GetResponses yields a stream of streams, so Merge flattens it into single responses.
            // Both callbacks can run on other threads, so each adds under a lock on its list, and
            // Wait reads under the same lock.
            Subscriptions = new System.Reactive.Disposables.CompositeDisposable(
                Service.GetResponses().Merge().Subscribe(response => { lock (Responses) Responses.Add(response); }),
                Service.GetResults().Subscribe(result => { lock (Results) Results.Add(result); }));
        }

        public void Dispose()
        {
            // The subscriptions are disposed before the service is terminated, and only then is
            // the data folder deleted.
            Subscriptions.Dispose();
            Service.Terminate();
            Directory.Delete(DataPath, true);
        }

        /// <summary>
        /// Returns the new command id so that the caller can wait for that command's own ending.
        /// The fields argument is appended raw inside the outer object, so it must begin with a
        /// comma.
        /// </summary>
        private Guid Send(string type, string fields = "", string filePath = "")
        {
            var id = Guid.NewGuid();
            // JsonConvert.ToString quotes and escapes the paths, which keeps Windows backslashes
            // valid inside the JSON string.
            var json = "{\"Type\":\"" + type + "\",\"Identification\":\"" + id + "\",\"UserConfig\":{\"Issuer\":\"Acme\",\"Url\":\"http://127.0.0.1:9/\",\"DataPath\":"
                + Newtonsoft.Json.JsonConvert.ToString(DataPath) + ",\"FilePath\":" + Newtonsoft.Json.JsonConvert.ToString(filePath) + ",\"Locale\":\"fr\"}" + fields + "}";
            // Waiting on SendCommand only confirms that the command was handed over. The command's
            // completion arrives later as a response, which is why Ending exists.
            Service.SendCommand(InterfaceProvider.Provide<ICommandFactory>().CreateFromJson(json)).Wait();
            return id;
        }

        /// <summary>
        /// A command counts as ended at its first Completed or Error response carrying its id.
        /// Other response types for the same command are skipped.
        /// </summary>
        private IResponse Ending(Guid commandId)
            => Wait(Responses, () => Responses.Select(response => response.Response).FirstOrDefault(response => response.CommandId == commandId
                && (response.Type == ResponseType.Completed || response.Type == ResponseType.Error)));

        /// <summary>
        /// Polls up to 600 times, 100 ms apart, which gives about 60 seconds before a
        /// TimeoutException. The find function runs while holding gate, and the sleep happens
        /// outside the lock so the subscription callbacks can keep adding entries.
        /// </summary>
        private static T Wait<T>(object gate, Func<T> find) where T : class
        {
            for (var i = 0; i < 600; i++)
            {
                lock (gate)
                {
                    var found = find();
                    if (found != null)
                    {
                        return found;
                    }
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        [Fact]
        public void LoadIssuerThenViewsQueryOnANewDataFolder()
        {
            // LoadIssuer has to complete first on the empty folder before the Views query can run
            // against it.
            Assert.Equal(ResponseType.Completed, Ending(Send("LoadIssuer")).Type);

            var queryId = Guid.NewGuid();
            Service.SendQuery(InterfaceProvider.Provide<IQueryFactory>().CreateFromJson("{\"Type\":\"Views\",\"QueryId\":\"" + queryId
                + "\",\"Issuer\":\"Acme\",\"ResultUrl\":\"http://127.0.0.1:9/\",\"DataPath\":" + Newtonsoft.Json.JsonConvert.ToString(DataPath)
                + ",\"Table\":\"Payments\",\"Count\":true}")).Wait();

            // The test waits for QueryCompleted so that every Data result for this query has
            // already been collected. With Count set on an empty Payments table, it expects
            // exactly one Data result holding "0".
            Wait(Results, () => Results.FirstOrDefault(result => result.QueryId == queryId && result.Type == ResultType.QueryCompleted));
            Assert.Equal("0", Results.Single(result => result.QueryId == queryId && result.Type == ResultType.Data).Data);
        }

        /// <summary>A save whose zip cannot be written keeps the previous archive.</summary>
        [Fact]
        public void AFailedSaveKeepsThePreviousArchive()
        {
            Assert.Equal(ResponseType.Completed, Ending(Send("LoadIssuer")).Type);
            var archive = Path.Combine(DataPath, "saved.zip");
            File.WriteAllText(archive, "previous");
            // A directory now occupies the archive path plus ".tmp", which this test relies on to
            // make writing the new zip fail.
            Directory.CreateDirectory(archive + ".tmp");

            Assert.Equal(ResponseType.Error, Ending(Send("SaveData", ",\"ArchivePath\":" + Newtonsoft.Json.JsonConvert.ToString(archive))).Type);
            Assert.Equal("previous", File.ReadAllText(archive));
        }

        /// <summary>A stateless save refused for an older store version keeps the previous archive.</summary>
        [Fact]
        public void AStatelessSaveRefusedForTheStoreVersionKeepsThePreviousArchive()
        {
            // A version file is written into the folder, and LoadIssuer is never sent, so the
            // stateless save has only this store version to check.
            File.WriteAllText(Path.Combine(DataPath, "version"), "3");
            var archive = Path.Combine(DataPath, "stateless.zip");
            File.WriteAllText(archive, "previous");

            Assert.Equal(ResponseType.Error, Ending(Send("SaveDataStateless", ",\"ArchivePath\":" + Newtonsoft.Json.JsonConvert.ToString(archive))).Type);
            Assert.Equal("previous", File.ReadAllText(archive));
        }

        [Fact]
        public void TheUpdatesSubscriptionOfAnUnlicensedProductIsRefused()
        {
            Assert.Equal(ResponseType.Completed, Ending(Send("LoadIssuer")).Type);

            // The file path points at a file the test never creates, and that is the setup for a
            // product without a license.
            var id = Send("CheckUpdatesSubscription", filePath: Path.Combine(DataPath, "Books.cre"));

            Assert.Equal(ResponseType.Completed, Ending(id).Type);
            // Only event responses for this command are searched, and exactly one of them must be
            // an UpdatesSubscriptionStateEvent.
            var state = Responses.Select(response => response.Response).OfType<IEventResponse>()
                .Where(response => response.CommandId == id).Select(response => response.Event).OfType<Responses.UpdatesSubscriptionStateEvent>().Single().State;
            Assert.False(state.Activated);
            Assert.Equal(Commands.Helpers.SubscriptionErrorCode.MissingLicense, state.ErrorCode);
        }
    }
}

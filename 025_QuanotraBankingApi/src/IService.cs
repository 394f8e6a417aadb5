using System;
using System.Reactive;
using System.Threading.Tasks;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Api.Results;

namespace Quanotra.Banking.Api
{
    /// <summary>
    /// This is the main interface that executes commands and queries over all resources like db, files, network
    /// </summary>
    public interface IService : IDisposable
    {
        /// <summary>
        /// It requests the service to execute the command asynchronously
        /// </summary>
        Task SendCommand(ICommand command);

        /// <summary>
        /// It requests the service to execute the query asynchronously
        /// </summary>
        Task SendQuery(IQuery query);

        /// <summary>
        /// It requests the service to abort the query asynchronously
        /// </summary>
        Task AbortQuery(IQueryAbort queryAbort);

        /// <summary>
        /// It returns an observable that will contain observables emitting all results of the requested (sent) query
        ///
        /// It depends on the query wether the observable completes or not.
        /// Not completing results might be asked to abort than a new instance of IService has to be created instead of sending a query
        /// </summary>
        IObservable<IObservable<IApiResponse>> GetResponses();

        /// <summary>
        /// It returns an observable that report results of all executed queries
        /// </summary>
        IObservable<IResult> GetResults();

        /// <summary>
        /// It returns an observable that report aborted queries
        /// </summary>
        IObservable<Unit> GetAbortedQueries();

        /// <summary>
        /// It terminates the obeservables and completes them, so it is a gracefull teardown
        /// </summary>
        void Terminate();
    }
}

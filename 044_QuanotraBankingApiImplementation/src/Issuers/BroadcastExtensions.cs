/*
 * Fans completion-percentage events out to every other known broadcast endpoint and passes all
 * other responses through unchanged. The public extension flat-maps each response through the
 * per-response overload, which looks for an event response carrying a CompletionPercentage event.
 * Only those are expanded by the event overload into one response for the original URL, followed
 * by copies for the other endpoints that BroadcastManager lists. Every expanded response is
 * rebuilt through CreateCompletionEvent, keeping the percentage, operation type and blocking flag.
 */
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Api.Implementation.Responses.Types;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Api.Responses.Types;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Log;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Quanotra.Banking.Api.Implementation.Issuers
{
    static class BroadcastExtensions
    {
        public static IObservable<IApiResponse> BroadcastProgressionEvents(this IObservable<IApiResponse> responses, BroadcastManager broadcastManager)
        {
            //  <ApiResponse>
            return responses
                .SelectMany(response => response.BroadcastProgressionEvents(broadcastManager))
            ;
        }

        private static IObservable<IApiResponse> BroadcastProgressionEvents(this IApiResponse response, BroadcastManager broadcastManager)
        {
            //  <ApiResponse>
            return Observable.Create<IApiResponse>(
                observer =>
                {
                    try
                    {
                        // Only Event responses whose event is a CompletionPercentage are expanded;
                        // everything else reaches the observer as the same instance.
                        if (response.Response.Type == Api.Responses.Types.ResponseType.Event)
                        {
                            var evtResponse = response.Response as IEventResponse;

                            if (evtResponse.Event.Type == EventType.CompletionPercentage)
                            {
                                //  Create api response events using the event response content for every other port
                                return (evtResponse.Event as CompletionPercentageEvent)
                                    .BroadcastProgressionEvents(response.Url, response.Response.CommandId, response.Blocking, broadcastManager)
                                    .Subscribe(observer);
                            }
                        }

                        return Observable.Return(response)
                            .Subscribe(observer)
                        ;
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                    }

                    return Disposable.Empty;
                }
            );
        }

        private static IObservable<IApiResponse> BroadcastProgressionEvents(this CompletionPercentageEvent evt, string responseUrl, Guid commandId, bool blocking, BroadcastManager broadcastManager)
        {
            //  <ApiResponse>
            return Observable.Create<IApiResponse>(
                observer =>
                {
                    try
                    {
                        // Skips the originating URL and every URL ending in /Issuer, and the
                        // copies carry Guid.Empty as their command id. E.g. endpoints A, B and
                        // C/Issuer with a 40% event from A yield A with the real command id, then
                        // B with Guid.Empty.
                        var progressionEvents = broadcastManager.GetEndpoints()
                            .Where(url => url != responseUrl && !url.EndsWith("/Issuer"))
                            .Select(url => url.CreateCompletionEvent(Guid.Empty, evt.Percentage, evt.OperationType, blocking))
                            .ToList();

                        // The originating URL's event always comes first, followed by the
                        // broadcast copies in the order GetEndpoints returned them.
                        var source = Observable.Return(responseUrl.CreateCompletionEvent(commandId, evt.Percentage, evt.OperationType, blocking))
                            .Concat(progressionEvents.ToObservable())
                        ;

                        return source.Subscribe(observer);
                    }
                    catch (Exception ex)
                    {
                        // An error while listing endpoints ends the sequence with OnError.
                        observer.OnError(ex);
                    }

                    return Disposable.Empty;
                }
            );
        }

        private static IApiResponse CreateCompletionEvent(this string url, Guid commandId, double percentage, OperationType operationType, bool blocking)
        {
            return new ApiResponse(url, blocking, new EventResponse(commandId, new CompletionPercentageEvent(percentage, operationType)));
        }
    }
}

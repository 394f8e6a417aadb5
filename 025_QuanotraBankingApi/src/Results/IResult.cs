/*
 * IService.GetResults emits these query results, each tied to a QueryId and tagged with a
 * ResultType; WithInstanceId takes a nullable Guid and returns an IResult.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Api.Results
{
    public interface IResult
    {
        IResult WithInstanceId(Guid? instanceId);
        Guid QueryId { get; }
        ResultType Type { get; }
        string Url { get; }
        string Data { get; }
        string SourceEndpoint { get; }
        Dictionary<string, string> UserData { get; }
        string OldVal { get; }
        string NewVal { get; }
        Guid? InstanceId { get; }
    }
}

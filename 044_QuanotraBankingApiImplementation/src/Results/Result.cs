/*
 * Read-only query result holding the query id, type, target url, source endpoint and user data,
 * plus optional data, old value, new value and instance id.
 */
using Quanotra.Banking.Api.Results;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Api.Implementation.Results
{
    internal class Result : IResult
    {
        public Result(Guid queryId, ResultType type, string url, string sourceEndpoint, Dictionary<string, string> userData, string data = null, string oldVal = null, string newVal = null, Guid? instanceId = null)
        {
            QueryId        = queryId;
            Type           = type;
            Url            = url;
            SourceEndpoint = sourceEndpoint;
            UserData       = userData;
            Data           = data;
            OldVal         = oldVal;
            NewVal         = newVal;
            InstanceId     = instanceId;
        }

        public IResult WithInstanceId(Guid? instanceId)
        {
            // Copies every value except the instance id. Passing null clears it. The UserData
            // dictionary reference is shared with the copy, not cloned.
            return new Result(QueryId, Type, Url, SourceEndpoint, UserData, Data, OldVal, NewVal, instanceId);
        }

        public Guid QueryId { get; }

        public ResultType Type { get; }

        public string Url { get; }

        public string SourceEndpoint { get; }

        public Dictionary<string, string> UserData { get; }

        public string Data { get; }

        public string OldVal { get; }

        public string NewVal { get; }

        public Guid? InstanceId { get; }
    }
}

/*
 * Runs a DiffsQuery: it checks the start sequence number, then turns every diff from the issuer's
 * event store into a Data result whose payload is indented JSON with the diff's id, language, old
 * and new data. Stream errors go to the continuous-query handler and setup failures to the
 * unknown-exception handler, and both paths then complete the stream.
 */
using Quanotra.Banking.Api.Implementation.Issuers;
using Quanotra.Banking.Api.Implementation.Queries;
using Quanotra.Banking.Api.Implementation.Results;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Api.Results;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Quanotra.Banking.Api.Implementation.Proxy
{
	internal class DiffsQueryRunner : QueryRunner
	{
		private JsonSerializerSettings SerializationSettings;
		/// <summary>
		/// Accepts decimal digits on both sides of one dash, e.g. '12-3'; '12', '-3' or '1-2-3'
		/// fail.
		/// </summary>
		private static Regex SequenceNumberPattern = new Regex("^[0-9]+\\-[0-9]+$");

		public DiffsQueryRunner()
		{
			// NullValueHandling.Ignore drops a null id, language, oldData or newData from the
			// payload.
			SerializationSettings = new()
			{
				MissingMemberHandling = MissingMemberHandling.Ignore,
				NullValueHandling = NullValueHandling.Ignore,
				DefaultValueHandling = DefaultValueHandling.Include,
				Formatting = Formatting.Indented,
			};

			SerializationSettings.Converters.Add(
				new StringEnumConverter()
			);
		}

		public override IObservable<IResult> Run(IQuery query, Issuer issuer, CancellationToken token)
		{
			return RunDiffs(query as DiffsQuery, issuer, token);
		}

		private IObservable<IResult> RunDiffs(DiffsQuery query, Issuer issuer, CancellationToken token)
		{
			return Observable.Create<IResult>(observer =>
			{
				try
				{
					// Blank is allowed; a bad format throws into the catch below, which reports it
					// through HandleAsQueryUnknownException.
					if (!string.IsNullOrWhiteSpace(query.StartSequenceNumber) && !SequenceNumberPattern.Match(query.StartSequenceNumber).Success)
					{
						throw new ArgumentException("StartSequenceNumber should either be null or have the format 'c-e' where c is the commit number and e is the event number");
					}

					return issuer.Infrastructure.GetEventStore()
					.GetAllDiffs(query, token)
					.Subscribe(diff =>
					{
						observer.OnNext(new Result(query.QueryId, ResultType.Data, query.ResultUrl,
							diff.Item1,
							diff.Item2 ?? new System.Collections.Generic.Dictionary<string, string>(),
							JsonConvert.SerializeObject(
								new
								{
									id = diff.Item3,
									language = diff.Item4,
									oldData = diff.Item5,
									newData = diff.Item6
								}, SerializationSettings)
							));
					},
					ex =>
					{
						QueryExtensions.HandleAsContinuousQueryException(ex, query, issuer, observer);
						observer.OnCompleted();
					},
					() =>
					{
						observer.OnCompleted();
					});
				}
				catch(Exception ex)
				{
					QueryExtensions.HandleAsQueryUnknownException(ex, query, issuer, observer);
					observer.OnCompleted();
				}
				return System.Reactive.Disposables.Disposable.Empty;
			});
		}
	}
}

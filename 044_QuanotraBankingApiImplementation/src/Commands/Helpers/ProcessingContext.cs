/*
 * Carries the per-command environment: user config, engine provider, settings, warning and event
 * dispatchers, security info, cancellation token, logger and an optional piece counter. Instances
 * never change; each With method returns a copy that differs in one dispatcher or in the piece
 * counter. Stateless commands may hold a provider and settings but cannot read them.
 */
using System;
using System.Threading;
using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Engine;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    internal class ProcessingContext
    {
        /// <summary>
        /// Chosen at construction and copied into every derived context, so a stateless context
        /// stays stateless.
        /// </summary>
        private readonly bool IsStateless;
        private readonly IEngineProvider provider;
        private readonly ISettings settings;

        public ProcessingContext(
            bool isStateless,
            IUserConfig config,
            IEngineProvider provider,
            ISettings settings,
            Action<WarningCode, string> dispatchWarning,
            Action<IEvent, bool> dispatchEvent,
            ISecurityInfo securityInfo,
            CancellationToken token,
            ILogger logger,
            PieceNumberCounter pieceCounter = null)
        {
            IsStateless = isStateless;
            Config = config;
            this.provider = provider;
            this.settings = settings;
            DispatchWarning = dispatchWarning;
            DispatchEvent = dispatchEvent;
            SecurityInfo = securityInfo;
            Token = token;
            Logger = logger;
            PieceCounter = pieceCounter;
        }

        /// <summary>
        /// A warning reaches the original dispatcher only when a predicate is given and returns
        /// true; otherwise it is only logged. With no predicate, every warning is dropped.
        /// </summary>
        public ProcessingContext WithNoDispatchWarning(Func<WarningCode, string, Boolean> shouldDispatchPredicate=null)
        {
            return new ProcessingContext(
                IsStateless,
                Config,
                provider,
                settings,
                (code, msg) => 
                {
                    if (shouldDispatchPredicate != null && shouldDispatchPredicate.Invoke(code, msg))
                    {
                        // this refers to the context the copy was made from, so its dispatcher is
                        // called, not the new filtering one.
                        this.DispatchWarning.Invoke(code, msg);
                    }
                    else
                    {
                        this.Logger.WriteLine(Config, "Ignoring warning code {0} and message {1}", new object[] { code, msg });
                    };
                },
                DispatchEvent,
                SecurityInfo,
                Token,
                Logger,
                PieceCounter);
        }

        /// <summary>
        /// The extra action runs before the existing dispatcher; if it throws, the warning is not
        /// dispatched.
        /// </summary>
        public ProcessingContext WithDispatchWarningAction(Action<WarningCode, string> action) => new ProcessingContext(
                IsStateless,
                Config,
                provider,
                settings,
                (code, msg) => { action(code, msg);  DispatchWarning(code, msg);},
                DispatchEvent,
                SecurityInfo,
                Token,
                Logger,
                PieceCounter);

        /// <summary>
        /// Replaces the dispatcher completely; the old one is not called.
        /// </summary>
        public ProcessingContext WithDispatchWarning(Action<WarningCode, string> dispatchWarning) => new ProcessingContext(
                            IsStateless,
                            Config,
                            provider,
                            settings,
                            dispatchWarning,
                            DispatchEvent,
                            SecurityInfo,
                            Token,
                            Logger,
                            PieceCounter);
        /// <summary>
        /// Everything except the piece counter is shared with this context.
        /// </summary>
        public ProcessingContext WithPieceCounter(PieceNumberCounter pieceCounter)
            => new ProcessingContext(IsStateless, Config, provider, settings, 
                DispatchWarning, DispatchEvent, SecurityInfo, Token, Logger, pieceCounter);

        public IUserConfig Config { get; }
        /// <summary>
        /// The check runs on every read, not in the constructor.
        /// </summary>
        public IEngineProvider Provider =>
            IsStateless ? throw new InvalidOperationException("Cannot access Provider from a staless command") : provider;
        public ISettings Settings =>
            IsStateless ? throw new InvalidOperationException("Cannot access Settings from a staless command") : settings;

        public Action<WarningCode, string> DispatchWarning { get; }
        public Action<IEvent, bool> DispatchEvent { get; }
        public ISecurityInfo SecurityInfo { get; }
        public CancellationToken Token { get; }
        public ILogger Logger { get; }
        /// <summary>
        /// Null when the constructor's default is used.
        /// </summary>
        public PieceNumberCounter PieceCounter { get; }
    }
}

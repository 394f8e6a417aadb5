/*
 * Runs one check against an engine and records its outcome. Execute wraps the subclass's
 * ExecuteCheck and turns any thrown exception into ErrorOccured and Error instead of propagating
 * it. It then sets IsFinished, so callers inspect the flags rather than catch. Subclasses supply
 * the timestamps and the success verdict, and may fill Request and Response with the exchanged
 * service messages. The Assert helpers let subclasses guard their members against being read
 * before or after execution, in debug builds only.
 */
using System;
using System.Diagnostics;

using Quanotra;
using Quanotra.Brirelio.Model;


namespace Quanotra.Brirelio.Engine.Check
{
    public abstract class AbstractCheck
    {
        public static readonly TimeSpan MaximumTimeGap = TimeSpan.FromMinutes(2);

        internal AbstractCheck(IBrirelioEngine engine)
        {
            this.Engine = engine;
            this.IsFinished = false;
        }

        public abstract DateTime Time { get; }
        public abstract DateTime ResultTime { get; }
        public abstract bool IsSuccess { get; }

        protected abstract void ExecuteCheck();

        public BrirelioVersion Version
        {
            // Not cached; each read goes through to the engine.
            get { return this.Engine.Version; }
        }

        public bool IsFinished
        {
            get;
            private set;
        }

        public bool ErrorOccured
        {
            get;
            private set;
        }

        public Exception Error
        {
            get
            {
                return this.error;
            }
            private set
            {
                this.error = value;
            }
        }

        public SdService Request
        {
            get;
            protected set;
        }

        public SdService Response
        {
            get;
            protected set;
        }

        public void Execute()
        {
            try
            {
                ExecuteCheck();
            }
            catch (Exception e)
            {
                this.ErrorOccured = true;
                this.Error = e;
            }
            // Set after a caught exception as well as after success, so IsFinished means execution
            // ended, not that it succeeded; ErrorOccured tells which.
            this.IsFinished = true;
        }

        protected IBrirelioEngine Engine
        {
            get;
            private set;
        }

        /// <summary>
        /// Conditional("DEBUG") removes every call to these helpers from builds that lack the DEBUG
        /// symbol, so release builds never throw these InvalidOperationExceptions.
        /// </summary>
        [Conditional("DEBUG")]
        protected void AssertIsFinished()
        {
            if (!this.IsFinished)
            {
                throw new InvalidOperationException("Test has not been executed.");
            }
        }

        [Conditional("DEBUG")]
        protected void AssertIsNotFinished()
        {
            if (IsFinished)
            {
                throw new InvalidOperationException("The test has finished its execution");
            }
        }

        [Conditional("DEBUG")]
        protected void AssertNoErrorHasOccured()
        {
            if (this.ErrorOccured)
            {
                throw new InvalidOperationException("An error has occured during the test.");
            }
        }

        [Conditional("DEBUG")]
        protected void AssertErrorHasOccured()
        {
            if (!this.ErrorOccured)
            {
                throw new InvalidOperationException("No error has occured during the test.");
            }
        }

        [Conditional("DEBUG")]
        protected void AssertIsFinishedWithoutError()
        {
        }

        [Conditional("DEBUG")]
        protected void AssertIsFinishedWithError()
        {
        }

        private System.Exception error;
    }
}

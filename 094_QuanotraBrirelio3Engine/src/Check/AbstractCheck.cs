/*
 * Runs a one-shot check. Execute calls the subclass's ExecuteCheck exactly once, stores any
 * exception instead of propagating it, and marks the check finished either way. A second Execute
 * throws. The Error property is readable only after a finished run that failed.
 */
using System;
using Diagnostics = System.Diagnostics;

namespace Quanotra.Brirelio3.Engine.Check
{
	public abstract class AbstractCheck
	{
		internal AbstractCheck(BrirelioEngine engine)
		{
			this.Engine = engine;
			this.IsFinished = false;
		}

		/// <summary>
		/// Any exception from ExecuteCheck is captured here and never rethrown. AssertIsNotFinished
		/// throws a plain Exception, so a repeated call does fail.
		/// </summary>
		public void Execute()
		{
			this.AssertIsNotFinished();

			try
			{
				this.ExecuteCheck();
			}
			catch (Exception ex)
			{
				this.ErrorOccured = true;
				this.Error = ex;
			}

			this.IsFinished = true;
		}

		public Boolean IsFinished { get; private set; }
		public Boolean ErrorOccured { get; private set; }
		
		Exception error;

		/// <summary>
		/// Reading this throws InvalidOperationException unless the check has finished and an error
		/// was recorded.
		/// </summary>
		public Exception Error
		{
			get
			{
				this.AssertIsFinishedWithError();
				return this.error;
			}
			private set
			{
				this.error = value;
			}
		}
		/// <summary>
		/// Filled in by subclasses while the check runs.
		/// </summary>
		public String RequestData { get; protected set; }
		public String ResponseData { get; protected set; }

		protected BrirelioEngine Engine { get; private set; }

		protected internal void AssertIsFinished()
		{
			if (!this.IsFinished)
			{
				throw new InvalidOperationException("Test has not been executed.");
			}
		}

		protected void AssertIsNotFinished()
		{
			if (this.IsFinished)
			{
				throw new Exception("The test has finished its execution");
			}
		}

		protected void AssertNoErrorHasOccured()
		{
			if (this.ErrorOccured)
			{
				throw new InvalidOperationException("An error has occured during the test.");
			}
		}

		

		protected void AssertErrorHasOccured()
		{
			if (!this.ErrorOccured)
			{
				throw new InvalidOperationException("No error has occured during the test.");
			}
		}

		protected void AssertIsFinishedWithoutError()
		{
			this.AssertIsFinished();
			this.AssertNoErrorHasOccured();
		}

		protected void AssertIsFinishedWithError()
		{
			this.AssertIsFinished();
			this.AssertErrorHasOccured();
		}

		protected abstract void ExecuteCheck();
		public abstract Boolean IsSuccess { get; }
	}
}

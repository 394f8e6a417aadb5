/*
 * Represents a contribution whose LPP code could not be resolved. It keeps the code data and the
 * kind of problem, and Type always reports Invalid so consumers can branch without a type check.
 */
using System;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public sealed class LppInvalidContribution : LppContribution
	{
		public LppInvalidContribution(LppCodeData lppCode, LppInvalidContributionKind kind)
			: base(lppCode)
		{
			this.kind = kind;
		}

		public override LppContributionType Type
		{
			get
			{
				return LppContributionType.Invalid;
			}
		}

		public LppInvalidContributionKind Kind
		{
			get
			{
				return this.kind;
			}
		}

		private readonly LppInvalidContributionKind kind;
	}
}

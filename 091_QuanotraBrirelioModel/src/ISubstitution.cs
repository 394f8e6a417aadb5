using System;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The interface all substitution implementations must implement.
	/// </summary>
	public interface ISubstitution : ISdModel, IEquatable<ISdModel>
	{
		

		/// <summary>
		/// The value that substitution equality and hashing are based on.
		/// </summary>
		string PredecessorIdWithAcceptedState
		{
			get;
		}
		
	}
}

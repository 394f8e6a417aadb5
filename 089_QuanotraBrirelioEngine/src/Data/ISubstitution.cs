using Quanotra;
using Quanotra.Brirelio.Model;
using System;


namespace Quanotra.Brirelio.Engine.Data
{
	/// <summary>
	/// Equality is expected to follow Id, since only one instance exists per id.
	/// </summary>
	public interface ISubstitution : System.IEquatable<ISubstitution>
	{
		/// <summary>
		/// The unique id of this substitution; it is ensured that there is
		/// only one instance with a given id.
		/// </summary>
		string										Id
		{
			get;
		}

		/// <summary>
		/// Converts to the model type used by the model layer.
		/// </summary>
		Model.ISubstitution							ToSubstitutionModel();
	}
}

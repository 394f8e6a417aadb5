/*
 * Builds the V4 form of a substitution, which stores only one predecessor id, whereas V3 also
 * stores a predecessor request id. Every constructor fixes Version to V4, whatever the source.
 */
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class SubstitutionV4 : Substitution
	{
		/// <summary>
		/// Stores the literal "EIV" and rejects request contexts older than V4.
		/// </summary>
		public SubstitutionV4(RequestContext requestContext)
			: this("EIV")
		{
			// This check runs only after the chained constructor has already stored "EIV".
			if (requestContext.Version < BrirelioVersion.V4)
			{
				throw new InvalidOperationException("Invalid brirelio version");
			}
		}



		/// <summary>
		/// Takes the declaration id here, where V3 takes the response id.
		/// </summary>
		public SubstitutionV4(ResponseContext responseContext)
			: this(responseContext.DeclarationId)
		{ }
		public SubstitutionV4()
			: this ("EIV")
		{ }
		public SubstitutionV4(
			string predecessorDeclarationIdWithAcceptedState)
			: base (predecessorDeclarationIdWithAcceptedState, BrirelioVersion.V4)
		{ }

		public SubstitutionV4(XElement element)
			: base (element, BrirelioVersion.V4)
		{ }
	}	
}

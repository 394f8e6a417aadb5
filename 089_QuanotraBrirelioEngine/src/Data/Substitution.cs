/*
 * Creates and converts substitution references, choosing the V3 or V4 form. Create picks the form
 * from the protocol version, and FromModel picks it from the model object's type.
 */
using System;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public static class Substitution
	{
		public static ISubstitution Create(BrirelioVersion version, string requestId, string responseId = null)
		{
			// Versions before V4 get the V3 form, which also stores responseId. From V4 on,
			// responseId is dropped.
			if (version < BrirelioVersion.V4)
			{
				return new SubstitutionV3(requestId, responseId);
			}

			return new SubstitutionV4(requestId);
		}

		public static ISubstitution FromModel(Sb.ISubstitution source)
		{
			// V3 keeps both predecessor ids, V4 keeps only the accepted-state id, and any other
			// type throws.
			if (source is Sb.SubstitutionV3)
			{
				var v3 = (Sb.SubstitutionV3)source;
				return new SubstitutionV3(v3.PredecessorRequestId, v3.PredecessorIdWithAcceptedState);
			}
			else if (source is Sb.SubstitutionV4)
			{
				var v4 = (Sb.SubstitutionV4)source;
				return new SubstitutionV4(v4.PredecessorIdWithAcceptedState);
			}
			else
			{
				throw new NotImplementedException();
			}
		}
	}
}

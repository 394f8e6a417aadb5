/*
 * Converts a user identity or login into a UserPersonaId, using the identity's Id and, for a login
 * with a persona, that persona's Id as well.
 */
using System;


namespace Quanotra.Auth
{


    public static class UserPersonaIdExtensions
    {


        public static UserPersonaId ToUserPesonaId(this UserIdentity user)
        {
            if (user == null)
            {
                throw new ArgumentNullException (nameof (user));
            }

            return new UserPersonaId (user.Id);
        }


        public static UserPersonaId ToUserPesonaId(this UserLogin user)
        {
            if (user == null)
            {
                throw new ArgumentNullException (nameof (user));
            }

            // Without a persona the id carries only the identity's Id.
            if (user.Persona != null)
            {
                return new UserPersonaId (user.Identity.Id, user.Persona.Id);
            }
            else
            {
                return new UserPersonaId (user.Identity.Id);
            }
        }


    }


}

/*
 * Holds a key and a password as readonly strings. Unlike the sealed data classes next to it, this
 * class can be subclassed.
 */
using System;

namespace Quanotra.Brirelio3.Engine.Data
{
    public class CredentialData
    {
        public CredentialData(String key, String password)
        {
            this.key = key;
            this.password = password;
        }

        public String Key
        {
            get
            {
                return this.key;
            }
        }

        public String Password
        {
            get
            {
                return this.password;
            }
        }

        readonly String key;
        readonly String password;
    }
}

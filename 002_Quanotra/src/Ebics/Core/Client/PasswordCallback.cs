/*
 * Keeps a password string, and each read of Password returns a new char array, so a caller may
 * clear that array without affecting later reads.
 */
namespace Quanotra.Ebics.Core.Client
{
    public class PasswordCallback
    {
        public PasswordCallback(string password)
        {
            this.password = password;
        }
        public char[] Password
        {
            get
            {
                return this.password.ToCharArray();
            }
        }
        private string password;
    }
}

/*
 * Loads an X509 certificate from a resource embedded in the assembly that holds this class,
 * reading its bytes through Tools.GetResourceData.
 */
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using Quanotra.Brirelio.ToolBox;

namespace Quanotra.Brirelio.Engine
{
    public class BrirelioCertificate : X509Certificate2
    {
        public BrirelioCertificate(string resourceId)
            : base (Tools.GetResourceData (Assembly.GetExecutingAssembly (), resourceId))
        {
        }

        /// <summary>
        /// The password arrives as bytes and is decoded as ASCII before being passed to the
        /// X509Certificate2 constructor as a string.
        /// </summary>
        public BrirelioCertificate(string resourceId, byte[] password)
            : base (Tools.GetResourceData (Assembly.GetExecutingAssembly (), resourceId),
                    Encoding.ASCII.GetString (password))
        {
        }
    }
}

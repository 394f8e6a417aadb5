/*
 * Derives a key for an object by serializing it to JSON with Newtonsoft.Json, encoding that as
 * UTF-8, and hashing it with MD5, giving 32 uppercase hex characters. Objects with identical JSON
 * get identical keys, so property order and serializer settings change the result.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Quanotra.Utility
{
    public class Md5HashGenerator
    {
        public static string GenerateKey(object sourceObject)
        {
            try
            {
                return ComputeHash(ObjectToByteArray(sourceObject));
            }
            catch (AmbiguousMatchException)
            {
                // An AmbiguousMatchException during serialization yields null; other exceptions
                // propagate.
                return null;
            }
        }

        private static byte[] ObjectToByteArray(object objectToSerialize)
        {
            string json = JsonConvert.SerializeObject(objectToSerialize);
            return Encoding.UTF8.GetBytes(json);
        }

        private static string ComputeHash(byte[] objectAsBytes)
        {
            MD5 md5 = MD5.Create();
            try
            {
                byte[] result = md5.ComputeHash(objectAsBytes);

                StringBuilder sb = new StringBuilder();
                foreach (byte b in result)
                    sb.Append(b.ToString("X2"));

                return sb.ToString();
            }
            catch (ArgumentNullException)
            {
                return null;
            }
        }
    }
}

// Stand-in for the secure-forms service's DTO assembly (SecureDataManager, not served): the encrypted form data and the payload hash shared by client and service.
using System.Security.Cryptography;
using System.Text;

namespace SecureDataManager.Security;

/// <summary>A form encrypted under a master key, with that key wrapped once per role.</summary>
public class SecureFormDataObject
{
	public EncryptedKey[] EncryptedKeys { get; set; }
	public byte[] MasterIv { get; set; }
	public string EncryptedPayload { get; set; }
}

public class EncryptedKey
{
	public byte[] Key { get; set; }
	public byte[] Iv { get; set; }
	public string Role { get; set; }
}

public static class Md5
{
	/// <summary>The MD5 of the UTF-8 text, as lower-case hex.</summary>
	public static string Hash(string text) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
}

using Quanotra.Brirelio;

namespace Quanotra
{
	/// <summary>
	/// Names of resources embedded beside a type: its namespace, then the version folder if any,
	/// then the file name.
	/// </summary>
	public static class ResourceId
	{
		public static string GetPath(System.Type type, string fileName)
		{
			return type.Namespace + "." + fileName;
		}

		public static string GetPath(System.Type type, BrirelioVersion version, string fileName)
		{
			return type.Namespace + "." + version + "." + fileName;
		}
	}
}

/*
 * Lets an XmlDocument be saved directly to a FileInfo's full path.
 */
using System.IO;
using System.Xml;

namespace Quanotra.Brirelio3.ToolBox
{
	public static class Extensions
	{
		public static void Save(this XmlDocument document, FileInfo file)
		{
			document.Save(file.FullName);
		}
	}
}

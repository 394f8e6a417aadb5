/*
 * Loads test resources for the assembly that defines the given object's type. These are either
 * files in a Resources folder beside that assembly, read as raw bytes or as decoded text, or
 * embedded manifest resources. Failures in path building, file reading or stream copying are
 * rethrown as ResourceException, carrying the resource name and the original exception.
 */
using Quanotra.Banking.Base.Exceptions;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace Quanotra.Banking.Base.Extensions
{
	public static class TestExtensions
	{
		#region Methods

		public static string GetTextResourceContent(this object projectClass, string resourcePath, Encoding encoding = null)
		{
			// With no encoding given, the bytes go through the UTF-8 conversion rather than the
			// encoding-specific one.
			if (encoding == null)
			{
				return projectClass.GetRawResourceContent(resourcePath).ToUTF8String();
			}
			return projectClass.GetRawResourceContent(resourcePath).ToEncodedString(encoding);
		}

		public static byte[] GetRawResourceContent(this object projectClass, string resourcePath)
		{
			var absPath = projectClass.GetResourcePath(resourcePath);
			try
			{
				return File.ReadAllBytes(absPath);
			}
			catch (Exception ex)
			{
				throw new ResourceException(string.Format(CultureInfo.InvariantCulture, "Could not retrieve raw resource at {0}", resourcePath), ex);
			}
		}

		public static string GetResourcePath(this object projectClass, string resourcePath)
		{
			try
			{
				var assemblyUri = new System.Uri(projectClass.GetType().GetTypeInfo().Assembly.Location);
				// AbsolutePath keeps the file URI's percent escapes, so it is unescaped before the
				// directory is taken; for example, "my%20tests" becomes "my tests".
				var absPath = Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(assemblyUri.AbsolutePath)), "Resources", resourcePath);
				return absPath;
			}
			catch (Exception ex)
			{
				throw new ResourceException(string.Format(CultureInfo.InvariantCulture, "Could not get resource path from {0}", resourcePath), ex);
			}
		}

		public static byte[] GetEmbeddedResource(this object projectClass, string reosurceName)
		{
			try
			{
				using (var ms = new MemoryStream())
				{
					// The manifest name is the type's namespace, a dot, then the given name. A
					// missing resource yields a null stream, so CopyTo throws and the catch
					// reports a ResourceException.
					var assemblyPath = projectClass.GetType().GetTypeInfo().Namespace + "." + reosurceName;
					using (Stream stream = projectClass.GetType().GetTypeInfo().Assembly.GetManifestResourceStream(assemblyPath))
					{
						stream.CopyTo(ms);
						return ms.ToArray();
					}
				}
			}
			catch (Exception ex)
			{
				throw new ResourceException(string.Format(CultureInfo.InvariantCulture, "Could not get embedded resource {0}", reosurceName), ex);
			}
		}
		#endregion
	}
}

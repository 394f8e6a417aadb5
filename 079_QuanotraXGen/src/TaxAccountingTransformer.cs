namespace Quanotra.Brirelio
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;
	using System.IO.Compression;
	using System.Linq;
	using System.Text;
	using System.Web.Script.Serialization;
	using System.Xml.Linq;
	using ZXing;
	using ZXing.PDF417;

	/// <summary>
	/// Turns the tax salary of one person of a declaration into the compressed data of a PDF417
	/// bar code for the tax administration.
	/// </summary>
	public static class TaxAccountingTransformer
	{
		/// <summary>
		/// The person is the Person whose EmployeeNumber, or one of whose attributes, equals the id.
		/// The reduced form keeps the tax salary values and only the person's identity.
		/// </summary>
		public static string Transform(string xmlPath, string personId, bool reduced)
		{
			var document = XDocument.Load (xmlPath);
			var person = document.Descendants ().Where (x => x.Name.LocalName == "Person")
				.FirstOrDefault (x => x.Attributes ().Any (a => a.Value == personId) || x.Descendants ().Any (d => d.Name.LocalName == "EmployeeNumber" && d.Value == personId));

			if (person == null)
			{
				throw new ArgumentException (string.Format ("Person {0} not found", personId));
			}

			var tax = person.Descendants ().FirstOrDefault (x => x.Name.LocalName == "TaxSalary");

			if (tax == null)
			{
				throw new ArgumentException (string.Format ("Person {0} has no tax salary", personId));
			}

			var identity = new[] { "Lastname", "Firstname", "SV-AS-Number", "DateOfBirth" };
			var data = new Dictionary<string, string> ();

			foreach (var leaf in person.Descendants ().Where (x => !x.HasElements && !x.Ancestors ().Contains (tax)))
			{
				if (!reduced || identity.Contains (leaf.Name.LocalName))
				{
					data[leaf.Name.LocalName] = leaf.Value;
				}
			}

			foreach (var leaf in tax.Descendants ().Where (x => !x.HasElements))
			{
				var name = string.Join ("/", leaf.AncestorsAndSelf ().TakeWhile (x => x != tax).Reverse ().Select (x => x.Name.LocalName));
				data[name] = leaf.Value;
			}

			return new JavaScriptSerializer ().Serialize (data);
		}

		public static byte[] Compress(string json)
		{
			using (var output = new MemoryStream ())
			{
				using (var deflate = new DeflateStream (output, CompressionLevel.Optimal))
				{
					var bytes = Encoding.UTF8.GetBytes (json);
					deflate.Write (bytes, 0, bytes.Length);
				}

				return output.ToArray ();
			}
		}

		public static Bitmap GetBarCodeBitmap(byte[] data)
		{
			var writer = new BarcodeWriter
			{
				Format = BarcodeFormat.PDF_417,
				Options = new PDF417EncodingOptions { Compaction = ZXing.PDF417.Internal.Compaction.BYTE, Margin = 10, Width = 600, Height = 200 },
			};

			// ISO-8859-1 maps each byte to one character, so the bar code carries the bytes as they are.
			return writer.Write (Encoding.GetEncoding ("ISO-8859-1").GetString (data));
		}
	}
}

using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ZXing;
using ZXing.PDF417;

namespace Quanotra.Brirelio2
{
	/// <summary>
	/// Draws the salary data of one person of a declaration (the Person element at the given
	/// zero-based index, in document order) as a PDF417 bar code image.
	/// </summary>
	public static class BarCodeGenerator
	{
		public static void GenerateBarCode(string inputPath, string personIndex, string outputPath, ImageFormat outputFormat)
		{
			var index = int.Parse(personIndex, NumberStyles.None, CultureInfo.InvariantCulture);
			var person = XDocument.Load(inputPath).Descendants().Where(e => e.Name.LocalName == "Person").ElementAtOrDefault(index);
			if (person == null)
			{
				throw new System.ArgumentOutOfRangeException(nameof(personIndex), "No person at index " + personIndex);
			}

			var writer = new BarcodeWriter
			{
				Format = BarcodeFormat.PDF_417,
				Options = new PDF417EncodingOptions { Margin = 10, Width = 600, Height = 300, CharacterSet = "UTF-8" }
			};
			using (var bitmap = writer.Write(person.ToString(SaveOptions.DisableFormatting)))
			{
				bitmap.Save(outputPath, outputFormat);
			}
		}
	}
}

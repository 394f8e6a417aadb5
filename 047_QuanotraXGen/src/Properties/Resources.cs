namespace Quanotra.XGen.Properties
{
	using System.Drawing;
	using System.IO;

	/// <summary>
	/// The texts, style sheet and picture of the dialogs.
	/// </summary>
	internal static class Resources
	{
		public static string CSS
		{
			get
			{
				using (var stream = typeof (Resources).Assembly.GetManifestResourceStream ("Quanotra.XGen.Properties.xgen.css"))
				using (var reader = new StreamReader (stream))
				{
					return reader.ReadToEnd ();
				}
			}
		}

		public static string DialogCompletionImpossible
		{
			get
			{
				return "Aucune transmission brirelio n'a été trouvée pour ce fichier de salaires. Le complément ne peut pas être effectué.";
			}
		}

		public static string DialogCompletionTitle
		{
			get
			{
				return "Complément brirelio";
			}
		}

		/// <summary>
		/// The picture shown at the left of the dialogs: a plain blue mark.
		/// </summary>
		public static Bitmap brirelio
		{
			get
			{
				var bitmap = new Bitmap (48, 48);

				using (var graphics = Graphics.FromImage (bitmap))
				{
					graphics.Clear (Color.White);
					graphics.FillEllipse (Brushes.SteelBlue, 4, 4, 40, 40);
				}

				return bitmap;
			}
		}
	}
}

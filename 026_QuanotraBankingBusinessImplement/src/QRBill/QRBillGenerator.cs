/*
 * Produces QR-bill images as byte arrays, either from a raw QR-bill string or from JSON. The JSON
 * path deserializes, normalizes and writes the bill into raw form, then hands it to the raw path.
 * Both paths first let known errors be turned into QRBillException. The renderer's assembly file
 * version is read on demand and cached.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Business.QRBill;
using SwissQRInvoice.Generation;
using System;
using System.IO;
using System.Reflection;
using Quanotra.Ebill.QR.Model;
using Quanotra.Ebill.QR;

#pragma warning disable CA1062

namespace Quanotra.Banking.Business.Implementation.QRBill
{
    internal class QRBillGenerator : IQRBillGenerator
    {

		/// <summary>
		/// Null until GetRenderingVersion first runs, and then holds the cached version.
		/// </summary>
		string RenderingVersion;

		private IQRBillRenderer Renderer { get; }

		public QRBillGenerator()
		{
			this.Renderer = new QRBillRenderer();
			this.RenderingVersion = null;
		}

		public byte[] GenerateFromRaw(IUserConfig config, string invoice, string locale, QRBillRenderingMode mode = QRBillRenderingMode.Full, int? dpi = null)
		{
#pragma warning disable CA1031 // Do not catch general exception types
			try
			{
				using (var memoryStream = new MemoryStream())
				{
					// The locale is mapped to one of three Swiss locales before rendering, and the
					// output is buffered fully in memory.
					this.Renderer.Render(invoice, this.CanonicalizeLocale(locale), mode, memoryStream, dpi);
					return memoryStream.ToArray();
				}
			}
			catch (Exception ex)
			{
				ex.TryThrowAsQRBillException();
				// Errors that are not mapped are rethrown with their original stack trace.
				throw;
			}
#pragma warning restore CA1031 // Do not catch general exception types
		}

		public byte[] GenerateFromJson(IUserConfig config, string json, string locale, QRBillRenderingMode mode = QRBillRenderingMode.Full, int? dpi = null)
		{
			string qrbillRaw = null;
			try
			{
				// Only failures in this conversion are wrapped in QRGenerationException. Rendering
				// errors raised by GenerateFromRaw pass out as GenerateFromRaw handles them.
				qrbillRaw = QRBillWriter.ToString(QRBillReader.Normalize(new QRBillSerializer().Deserialize<Quanotra.Ebill.QR.QRBill>(json)));
			}
#pragma warning disable CA1031 // Do not catch general exception types
			catch (Exception ex)
			{
				ex.TryThrowAsQRBillException();
				throw new QRGenerationException($"QR Bill json could not be deserialized:\n{json}", ex);
			}
#pragma warning restore CA1031 // Do not catch general exception types

			return this.GenerateFromRaw(config, qrbillRaw, locale, mode, dpi);
		}

		public string GetRenderingVersion()
		{
			if(this.RenderingVersion==null)
			{
				// Reads the file-version attribute of the assembly that declares IQRBillRenderer.
				this.RenderingVersion = typeof(IQRBillRenderer).GetTypeInfo().Assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
			}
			return this.RenderingVersion;
		}

		/// <summary>
		/// Matching ignores case, so "DE" gives "de-ch". Any locale not listed falls back to
		/// "fr-ch".
		/// </summary>
		private string CanonicalizeLocale(string locale)
		{
			switch (locale.ToLowerInvariant())
			{
				case "fr":
				case "fr-ch":
					return "fr-ch";
				case "de":
				case "de-ch":
					return "de-ch";
				case "en":
				case "en-us":
					return "fr-ch";
				case "it":
				case "it-ch":
					return "it-ch";
				default:
					return "fr-ch";
			}
		}
	}
}

/*
 * Builds request bodies in two formats and returns each as UTF-8 bytes: URL-encoded key=value
 * pairs, and multipart form data with a boundary chosen by the caller. It also supplies the
 * matching content-type strings. One shared instance is created lazily through Instance.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Storage.Log;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
	internal class DataFormEncoder
	{
		private DataFormEncoder()
		{
		}


		public byte[] EncodeAsUrl(Dictionary<string, string> parameters)
		{
			var body = new StringBuilder();

			foreach (var parameter in parameters)
			{
				body.Append(this.EncodeItem(parameter.Key, parameter.Value));
			}

			// Each pair is written as &key=value with only the value URL-encoded, so the leading &
			// has to be trimmed. For example, a = "x y" and b = "1" give a=x+y&b=1, and an empty
			// dictionary gives an empty array.
			return body.ToString().TrimStart('&').ToUTF8Bytes();
		}

		public byte[] EncodeAsMultipartFormData(string boundary, IEnumerable<FormItem> items)
		{
			using (var content = new MultipartFormDataContent(boundary))
			{
				var pendingReplacements = new List<string>();

				try
				{
					foreach (var item in items)
					{
						if (item.Filename != null)
						{
							content.Add(new ByteArrayContent (item.Data.ToUTF8Bytes()), $"\"{item.Name}\"", $"\"{item.Filename}\"");

							// Adding a part with a filename also puts an extended filename*
							// parameter in its header. Its expected text is recorded here and cut
							// from the rendered body below, which leaves only the quoted filename.
							pendingReplacements.Add($"; filename*=utf-8''%22{item.Filename}%22");
						}
						else
						{
							content.Add(new ByteArrayContent (item.Data.ToUTF8Bytes()), $"\"{item.Name}\"");
						}
					}

					var contentString = content.ReadAsStringAsync().Result;

					foreach (var replacement in pendingReplacements)
					{
						contentString = contentString.Replace(replacement, "");
					}

					return contentString.ToUTF8Bytes();
				}
				catch (Exception e)
				{
					// On any failure the error is logged as a crash and null is returned instead
					// of an exception.
					InterfaceProvider.Provide<ILogger>().WriteCrash(e, "Could not encode message");
					return null;
				}
			}
		}

		public string GetContentTypeUrlEncoded()
		{
			return "application/x-www-form-urlencoded";
		}

		public string GetContentTypeMultipartFormData(string boundary)
		{
			return "multipart/form-data; boundary=" + boundary;
		}


		public static DataFormEncoder Instance
		{
			get
			{
				if (DataFormEncoder.instance == null)
				{
					DataFormEncoder.instance = new DataFormEncoder();
				}

				return DataFormEncoder.instance;
			}
		}


		private string EncodeItem(string key, string item)
		{
			return string.Format(CultureInfo.InvariantCulture, "&{0}={1}", key, WebUtility.UrlEncode(item));
		}


		private static DataFormEncoder instance;
	}
}

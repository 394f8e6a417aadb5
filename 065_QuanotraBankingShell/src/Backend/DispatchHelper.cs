/*
 * Runs the common pipeline for an incoming HTTP request: it reads and, when configured, decrypts
 * the body, parses it, checks authorization and then hands it to a dispatch callback, answering
 * each failure with its own status code. The instance is a lazily created singleton that holds the
 * decryption service.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Shell.Communication;

using Microsoft.AspNetCore.Http;

namespace Quanotra.Banking.Shell.Backend
{
	internal class DispatchHelper
	{
		public static DispatchHelper Instance
		{
			get
			{
				if (DispatchHelper.instance == null)
				{
					DispatchHelper.instance = new DispatchHelper();
				}

				return DispatchHelper.instance;
			}
		}


		private DispatchHelper()
		{
			this.Encrypter = InterfaceProvider.Provide<ISymmetricEncryption>();
		}


		/// <summary>
		/// The caller supplies parsing, the logged id, authorization and dispatch as delegates. On
		/// success no status is set, so the response keeps its default code.
		/// </summary>
		public async Task DispatchRequest<T>(string requestName, HttpContext context, Func<string, T> parseDataFunc, Func<T, string> requestTypeFunc, Func<T, bool> isAuthorizedFunc, Func<T, Task> dispatchFunc)
		{
			var requestData = "";
			var data = default(T);

			try
			{
				try
				{
					// With SecurityInfo set, the body is treated as encrypted bytes; otherwise it
					// is read as plain text. Any failure here, including in the plain-text read,
					// yields 400 with "Cannot decrypt request."
					if (ProgramOptions.Instance.SecurityInfo != null)
					{
						using var ms = new MemoryStream();
						context.Request.Body.CopyTo(ms);
						requestData = this.Encrypter.DecryptBytes(ms.ToArray(), ProgramOptions.Instance.SecurityInfo);
					}
					else
					{
						var reader = new StreamReader(context.Request.Body);
						requestData = reader.ReadToEnd();
					}
				}
				catch (Exception)
				{
					context.Response.StatusCode = 400;

					await context.Response.WriteAsync("Cannot decrypt request.");
					return;
				}

				if (string.IsNullOrWhiteSpace(requestData))
				{
					context.Response.StatusCode = 400;

					await context.Response.WriteAsync("Request is empty.");
					return;
				}

				data = parseDataFunc(requestData);

				// For a reference type T, a parser returning null gives 400, while a value type is
				// never null here.
				if (data == null)
				{
					context.Response.StatusCode = 400;

					await context.Response.WriteAsync("Request could not be parsed.");
					return;
				}

				if (ProgramOptions.Instance.ShowMessages)
				{
					var type = requestName.ToUpper();
					var id = requestTypeFunc(data);

					NetworkLogger.Instance.WriteLine("RECEIVED {0}: {1}", type, id);
				}

				if (!isAuthorizedFunc(data))
				{
					context.Response.StatusCode = 401;

					await context.Response.WriteAsync("Unauthorized to send request. The Instance Id is not valid.");

					return;
				}

				await dispatchFunc(data);

				if (ProgramOptions.Instance.ShowMessages)
				{
					NetworkLogger.Instance.WriteLine($"Sending http code OK");
				}
			}
			catch (Exception ex)
			{
				if (ProgramOptions.Instance.ShowMessages)
				{
					NetworkLogger.Instance.WriteLine("Could not process the received {0}:", requestName);
					NetworkLogger.Instance.WriteLine(requestData);
					NetworkLogger.Instance.WriteLine($"Error:");
					NetworkLogger.Instance.WriteLine(ex.GetFullMessage() + Environment.NewLine + ex.StackTrace);
				}

				context.Response.StatusCode = 500;

				await context.Response.WriteAsync("Could not process the request.");

				return;
			}
		}


		private readonly ISymmetricEncryption Encrypter;
		private static DispatchHelper instance;
	}
}

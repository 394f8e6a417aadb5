// Stand-in for Quanotra.Passport.Client's ClxLoginListener: waits on a local HTTP address for the browser-login redirect and hands on the authorization code.
using System;
using System.Net;
using System.Threading.Tasks;

namespace Quanotra.Passport.Client
{
	public class ClxLoginNotification
	{
		public string Code { get; set; }
		public string State { get; set; }
	}

	public class ClxLoginListener : IAsyncDisposable
	{
		private readonly HttpListener listener = new HttpListener ();

		/// <param name="redirectUri">The address the sign-in redirects to, e.g. http://127.0.0.1:5123/clx/</param>
		public ClxLoginListener(string redirectUri)
		{
			RedirectUri = redirectUri.EndsWith ("/") ? redirectUri : redirectUri + "/";
			listener.Prefixes.Add (RedirectUri);
		}

		public string RedirectUri { get; }

		public Task StartAsync()
		{
			if (!listener.IsListening)
			{
				listener.Start ();
			}
			return Task.CompletedTask;
		}

		/// <summary>
		/// Waits for the redirect; returns null once the listener is disposed.
		/// </summary>
		public async Task<ClxLoginNotification> GetNotificationAsync()
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync ();
			}
			catch (Exception) when (!listener.IsListening)
			{
				return null;
			}
			var notification = new ClxLoginNotification
			{
				Code = context.Request.QueryString["code"],
				State = context.Request.QueryString["state"]
			};
			context.Response.StatusCode = notification.Code == null ? 400 : 200;
			var body = System.Text.Encoding.UTF8.GetBytes (notification.Code == null ? "Sign-in failed." : "Sign-in done, you may close this window.");
			await context.Response.OutputStream.WriteAsync (body);
			context.Response.Close ();
			return notification;
		}

		public ValueTask DisposeAsync()
		{
			if (listener.IsListening)
			{
				listener.Stop ();
			}
			listener.Close ();
			return ValueTask.CompletedTask;
		}
	}
}

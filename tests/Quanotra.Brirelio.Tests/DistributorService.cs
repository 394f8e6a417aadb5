/*
 * Starts SalaryDeclarationServer22.exe under mono on a free loopback port and points the Test mode
 * settings at it. Its lifetime is one xUnit collection fixture, and Dispose kills the process and
 * waits for it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Quanotra.Brirelio.Tests
{
	/// <summary>
	/// Runs the ELM 2.2 service stand-in on a free port and points the client's test mode at it.
	/// </summary>
	public sealed class DistributorService : IDisposable
	{
		public DistributorService()
		{
			// Port 0 makes the OS choose a free port. The listener is stopped at once so the
			// server can bind the same port.
			var free = new TcpListener (System.Net.IPAddress.Loopback, 0);
			free.Start ();
			var port = ((System.Net.IPEndPoint) free.LocalEndpoint).Port;
			free.Stop ();

			Properties.Settings.Default.OperatingMode = "Test";
			Properties.Settings.Default.TestSalaryDeclarationServiceUrl = "http://127.0.0.1:" + port + "/SalaryDeclarationService";

			var exe = Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "SalaryDeclarationServer22.exe");
			this.process = Process.Start (new ProcessStartInfo ("mono", "\"" + exe + "\" -port=" + port) { UseShellExecute = false, RedirectStandardOutput = true });

			// Tries to connect up to 100 times, 100 ms apart, about 10 s. If the server never
			// answers, the constructor still returns normally after the loop.
			for (int i = 0; i < 100; i++)
			{
				try
				{
					using (new TcpClient ("127.0.0.1", port))
					{
						return;
					}
				}
				catch (SocketException)
				{
					Thread.Sleep (100);
				}
			}
		}

		public void Dispose()
		{
			this.process.Kill ();
			this.process.WaitForExit ();
		}

		private readonly Process process;
	}

	/// <summary>
	/// Every test class marked [Collection("distributor")] shares one DistributorService for the
	/// whole collection.
	/// </summary>
	[CollectionDefinition ("distributor")]
	public sealed class DistributorCollection : ICollectionFixture<DistributorService>
	{
	}
}

/*
 * Detects the host operating system and uses the result to pick the user-name environment variable
 * and the way a URL is opened. Linux and macOS are told apart by the runtime check and also by
 * whether the macOS Security framework path exists. A system that matches none of the checks
 * yields Unspecified.
 */
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Base.Exceptions;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Quanotra.Banking.Base.Implementation.Core
{
	internal class Platform : IPlatform
	{
		public bool IsRunningOnWindows()
		{
			return RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
		}

		public bool IsRunningOnLinux()
		{
			// A Linux report from the runtime is rejected when the Security framework file or
			// folder is present.
			return RuntimeInformation.IsOSPlatform(OSPlatform.Linux)
				&& !File.Exists("/System/Library/Frameworks/Security.framework/Security")
				&& !Directory.Exists("/System/Library/Frameworks/Security.framework")
			;
		}

		public bool IsRunningOnMacOS()
		{
			return RuntimeInformation.IsOSPlatform(OSPlatform.OSX)
				&& (File.Exists("/System/Library/Frameworks/Security.framework/Security")
				|| Directory.Exists("/System/Library/Frameworks/Security.framework"))
			;
		}

		/// <summary>
		/// Checks run in the order Windows, Linux, macOS, and the first match wins.
		/// </summary>
		public Platforms GetPlatform()
		{
			if (IsRunningOnWindows())
			{
				return Platforms.Windows;
			}
			else if (IsRunningOnLinux())
			{
				return Platforms.Linux;
			}
			else if (IsRunningOnMacOS())
			{
				return Platforms.MacOS;
			}
			return Platforms.Unspecified;
		}

		public string GetUserName()
		{
			// Unspecified throws PlatformException. A supported platform whose variable is not set
			// returns null.
			return GetPlatform() switch
			{
				Platforms.Windows => Environment.GetEnvironmentVariable("USERNAME"),
				Platforms.MacOS => Environment.GetEnvironmentVariable("LOGNAME"),
				Platforms.Linux => Environment.GetEnvironmentVariable("USER"),
				_ => throw new PlatformException("Platform is unsupported"),
			};
		}

		public void OpenUrl(string url)
		{
			try
			{
				// Lets the shell open the URL with its default handler. Disposing the Process
				// object only releases its handle, so the opened program keeps running.
				using var process = Process.Start(new ProcessStartInfo {
					UseShellExecute = true,
					FileName = url, 
				});
			}
			catch
			{
				// After any failure, retries with the platform's own launcher. On Unspecified
				// nothing happens, and exceptions from the fallback propagate to the caller.
				switch (GetPlatform())
				{
					case Platforms.Windows:
						using (var process = Process.Start(new ProcessStartInfo {
							UseShellExecute = true,
							FileName = "cmd",
							Arguments = "/c start " + EscapeForCmd(url),
							CreateNoWindow= true,
						}))
						{						
						}
						break;
					case Platforms.MacOS:
						using (var process = Process.Start(new ProcessStartInfo {
							UseShellExecute = true,
							FileName = "open",
							Arguments = url,
						}))
						{						
						}
						break;
					case Platforms.Linux:
						using (var process = Process.Start(new ProcessStartInfo
						{
							UseShellExecute = true,
							FileName = "xdg-open",
							Arguments = url,
						}))
						{						
						}
						break;
				}
			}
		}

		private static string EscapeForCmd(string value)
		{
			// Puts a caret before cmd metacharacters. Carets are doubled first so the ones added
			// later are not doubled again; for example "a&b^c" becomes "a^&b^^c".
			return value.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|").Replace("<", "^<").Replace(">", "^>");
		}
	}
}

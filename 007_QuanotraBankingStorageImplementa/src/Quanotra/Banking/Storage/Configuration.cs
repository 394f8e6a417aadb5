/*
 * Loads a flat JSON object of shared settings once, in the constructor, and answers typed lookups
 * from the resulting in-memory dictionary. A Banking.config in the user data folder is preferred
 * over the one in the common data folder. Set and Reset change only that dictionary; nothing here
 * writes the file back.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Base.Extensions;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Storage
{
	/// <summary>
	/// The Configuration class gives access to simple key / value settings shared accross services
	/// and plugins.
	/// </summary>
	internal class Configuration : IConfiguration
	{
		private readonly Dictionary<string, object> Config;

		public Configuration()
		{
			try
			{
				var fileSystem = InterfaceProvider.Provide<IFileSystem>();
				var fileReader = InterfaceProvider.Provide<IFileReader>();

				var userPath = fileSystem.CombinePath(fileSystem.GetUserDataPath(), "Banking.config");
				var computerPath = fileSystem.CombinePath(fileSystem.GetCommonDataPath(), "Banking.config");

				// If there's a file in the user folder then use it
				if (fileSystem.FileExists(null, userPath))
				{
					Config = JsonConvert.DeserializeObject<Dictionary<string, object>>(fileReader.Read(null, userPath));
				}
				else if (fileSystem.FileExists(null, computerPath))
				{
					Config = JsonConvert.DeserializeObject<Dictionary<string, object>>(fileReader.Read(null, computerPath));
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Could not deserialize configuration file: {0}", e.GetFullMessage());
			}
			finally
			{
				// Runs on success, on failure and when neither file exists. It also replaces a
				// null result from a file containing JSON null, so Config is never null
				// afterwards.
				Config = Config ?? new Dictionary<string, object>();
			}
		}

		public object Get(string key)
		{
			// A missing key gives null, which the typed getters pass on as "not set".
			if (Config.ContainsKey(key))
			{
				return Config[key];
			}

			return null;
		}

		public string GetString(string key)
		{
			return Get(key) as string;
		}

		public bool? GetBool(string key)
		{
			var val = Get(key);

			if (val != null)
			{
				// This is an unboxing cast, so the stored value must be an actual bool.
				return (bool)val;
			}

			return null;
		}

		public int? GetInt(string key)
		{
			var val = Get(key);

			// Integer literals in json are 64-bit by default, values set with SetInt are 32-bit
			if (val != null)
			{
				// A JSON 42 arrives as a boxed long, which cannot be unboxed to int.
				// Convert.ToInt64 accepts it and a boxed int from SetInt alike before narrowing.
				return (int)Convert.ToInt64(val);
			}

			return null;
		}

		public void SetString(string key, string value)
		{
			SetObject(key, value);
		}

		public void SetBool(string key, bool value)
		{
			SetObject(key, value);
		}

		public void SetInt(string key, int value)
		{
			SetObject(key, value);
		}

		public void Reset()
		{
			Config.Clear();
		}

		private void SetObject(string key, object value)
		{
			if (Config.ContainsKey(key))
			{
				Config[key] = value;
			}
			else
			{
				Config.Add(key, value);
			}
		}
	}
}

/*
 * Holds one user's configuration as an immutable object, built either from arguments or from JSON.
 * Every way of building one goes through the UserConfig constructor, so the issuer check runs each
 * time. This includes the factory, WithDataPath and deserialization. The factory reads JSON with
 * settings that register UserConfigConverter and writes JSON with default settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Exceptions;
using Quanotra.Banking.Base.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Banking.Base.Implementation.Config
{
	internal class UserConfig : IUserConfig
	{
		public UserConfig(
			string issuer,
			string url,
			string dataPath,
			string filePath,
			string locale,
			string softwareName,
			string softwareVersion,
			IssuerType? issuerType,
			Dictionary<string, string> hackPayload,
			Dictionary<string, string> userData
		)
		{
			this.Issuer = issuer;
			this.Url = url;
			this.DataPath = dataPath;
			this.FilePath = filePath;
			this.Locale = locale;
			this.SoftwareName = softwareName;
			this.SoftwareVersion = softwareVersion;
			this.IssuerType = issuerType;
			this.HackPayload = hackPayload;
			this.UserData = userData;
			CheckConfig();
		}

		private void CheckConfig()
		{
			CheckIssuer();
		}

		private void CheckIssuer()
		{
			// Accepts only one or more ASCII letters, digits, hyphens or underscores. For example
			// "my-bank_1" passes, while "my.bank" or an empty issuer throws AppConfigException.
			var issuerFormat = new Regex(@"^[a-zA-Z0-9\-_]+$");
			if (! issuerFormat.Match(this.Issuer).Success)
			{
				throw new AppConfigException($"The issuer has an invalid name: {this.Issuer}");
			}
		}

		/// <summary>
		/// Builds a new instance instead of changing this one, so the issuer is validated again.
		/// Both dictionaries are the same objects the original holds.
		/// </summary>
		public IUserConfig WithDataPath(string dataPath)
		{
			return new UserConfig(Issuer, Url, dataPath, FilePath, Locale, SoftwareName, SoftwareVersion, IssuerType, HackPayload, UserData);
		}

		public string Issuer { get; }
		public string Url { get; }
		public string DataPath { get; }
		public string FilePath { get; }
		public string Locale { get; }
		public string SoftwareName { get; }
		public string SoftwareVersion { get; }
		public IssuerType? IssuerType { get; }

		public Dictionary<string, string> HackPayload { get; }
		public Dictionary<string, string> UserData { get; }
	}

	internal sealed class UserConfigConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(IUserConfig);
		}

		/// <summary>
		/// Loads the whole object first, then binds it to the concrete UserConfig through its
		/// constructor. CanConvert matches only IUserConfig, so the nested ToObject call does not
		/// come back into this converter.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
		{
			JObject jsonObject = JObject.Load(reader);
			return jsonObject.ToObject<UserConfig>(serializer);
		}

		/// <summary>
		/// Read-only converter: because CanWrite is false, serialization uses default handling and
		/// never calls WriteJson.
		/// </summary>
		public override bool CanWrite => false;

		public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}
	}

	internal class UserConfigFactory : IUserConfigFactory, IJsonSerializable<IUserConfig>
	{
		private readonly JsonSerializerSettings DeserializationSettings;

		public UserConfigFactory()
		{
			this.DeserializationSettings = new JsonSerializerSettings
			{
				Converters = new List<JsonConverter>
				{
					new UserConfigConverter()
				},
			};
		}

		public IUserConfig Create(
			string issuer,
			string? url = null,
			string? dataPath = null,
			string? filePath = null,
			string locale = null,
			string? softwareName = null,
			string? softwareVersion = null,
			IssuerType? issuerType = Base.Config.IssuerType.Unspecified,
			Dictionary<string, string>? hackPayload = null,
			Dictionary<string, string>? userData = null
			)
		{
			return new UserConfig(
					issuer,
					url,
					dataPath,
					filePath,
					locale,
					softwareName,
					softwareVersion,
					issuerType,
					hackPayload,
					userData
				);
		}

		public IUserConfig CreateFromJson(string config)
		{
			// The target is UserConfig itself, so the converter is not chosen for the root object.
			// A JSON literal null yields null.
			return (UserConfig?) JsonConvert.DeserializeObject(config, typeof(UserConfig), DeserializationSettings);
		}

		public string ExportToJson(IUserConfig config)
		{
			// Writes the public properties by name, and the constructor parameters carry the same
			// names, so the output can be read back through CreateFromJson.
			return JsonConvert.SerializeObject(config);
		}
	}
}

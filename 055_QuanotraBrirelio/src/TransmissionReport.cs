/*
 * Keeps the outcome of one transfer as a flat string dictionary, which the engine-result
 * constructor or the offline factory fills first and the Add/Set/Attach methods extend during the
 * transfer. Fixed keys come from Strings, while notifications and parties use keys made of a
 * prefix plus name, id and index. Save writes one "key: value" line per entry, and the path
 * constructor reads that format back, which lets LoadReports rebuild every report in a folder.
 * BrirelioStatusMessage and GetMessages turn the stored entries into French text for the user.
 * AddPartyNotification numbers its entries from the counter that AddParty resets, so each party
 * should be added before its notifications.
 */
namespace Quanotra.Brirelio
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using System.Security.Cryptography.X509Certificates;
		/// <summary>
		/// Rapport du transfert. En interne, il s'agit d'un dictionnaire de chaînes
		/// structuré de manière plus ou moins libre. On s'en sert aussi bien pour
		/// stocker le résultat du transfert que les notifications reçues pendant celui-ci.
		/// </summary>
	public class TransmissionReport
	{
		/// <summary>
		/// Fixed dictionary keys; notification and party entries instead use keys built from the
		/// prefixes "Notification.", "PartyStatus.", "PartyUrl." and "PartyNotif.".
		/// </summary>
		public static class Strings
		{
			public static readonly string RequestId		= "RequestId";
			public static readonly string ResponseId	= "ResponseId";
			public static readonly string SendDate		= "SendDate";
			public static readonly string Status		= "Status";
			public static readonly string ErrorMessage	= "ErrorMessage";
			public static readonly string Offline		= "Offline";
			public static readonly string WarningCount	= "Warning#";
			public static readonly string ErrorCount	= "Error#";
			public static readonly string InstitName	= "Institution.Name";
			public static readonly string InstitUrl		= "Institution.Url";
			public static readonly string Html			= "HTML";
		}

        private readonly Dictionary<string, string>		values;
		/// <summary>
		/// Suffix for the next PartyNotif key; AddParty resets it to zero and Save does not write
		/// it.
		/// </summary>
		private int notificationIndex;

		private TransmissionReport()
        {
			this.values = new Dictionary<string, string> ();
		}

		public TransmissionReport(TransferEngine.Result result)
			: this ()
        {
			//	A partir d'un résultat du moteur de transfert, on crée un rapport basique
			//	dont le contenu est typiquement affiché immédiatement après le transfert.

			this.values[TransmissionReport.Strings.RequestId] = result == null ? "" : result.RequestId;
			this.values[TransmissionReport.Strings.ResponseId] = result == null ? "" : result.ResponseId;
            this.values[TransmissionReport.Strings.SendDate] = DateTime.Now.ToString ("s");
			// Status is ERROR only for a non-null result with a non-empty ErrorMessage; a null
			// result gives OK with every other field empty.
			this.values[TransmissionReport.Strings.Status] = (result != null && !string.IsNullOrEmpty (result.ErrorMessage)) ? "ERROR" : "OK";
			this.values[TransmissionReport.Strings.ErrorMessage] = result == null ? "" : result.ErrorMessageForUser;
			this.values[TransmissionReport.Strings.InstitName] = result == null ? "" : result.InstitutionName;
			this.values[TransmissionReport.Strings.InstitUrl] = result == null ? "" : result.InstitutionFullUrl;
		}

		public TransmissionReport(string path)
			: this ()
		{
			//	A partir d'un fichier créé par la méthode Save, on crée un nouveau
			//	rapport.

			var text = File.ReadAllText (path, Encoding.UTF8);
			// Empty lines are dropped; on each line the key ends at the first colon and the value
			// starts two characters later, skipping ": ". A line without a colon makes Substring
			// throw.
			var lines = text.Split (new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

			foreach (var line in lines)
			{
				var p = line.IndexOf (':');
				var key = line.Substring (0, p);
				// Save stored embedded newlines as '\r', so this turns them back into '\n'.
				var value = line.Substring (p+2).Replace ('\r', '\n');

				this.values[key] = value;
			}
		}

		public static TransmissionReport CreateOfflineReport(string requestId)
		{
			//	Crée un rapport de transfert spécifique au mode offline.

			var report = new TransmissionReport ();

			report.values[TransmissionReport.Strings.RequestId] = requestId;
			report.values[TransmissionReport.Strings.ResponseId] = "unknown";
            report.values[TransmissionReport.Strings.SendDate] = DateTime.Now.ToString ("s");
			report.values[TransmissionReport.Strings.Status] = "OK";
			report.values[TransmissionReport.Strings.ErrorMessage] = "";
			report.values[TransmissionReport.Strings.Offline] = "true";

			return report;
		}

		public static string LastPath
		{
			get;
			set;
		}

		public string BrirelioStatusMessage
		{
			get
			{
				//	Retourne un court message indiquant s'il s'agit d'une erreur "Brirelio"
				//	(plutôt que technique).

				var status	 = this.values[TransmissionReport.Strings.Status];
				var errorMsg = this.values[TransmissionReport.Strings.ErrorMessage];

				if (status == "OK")
				{
					if (this.IsOffline)
					{
						return "Le fichier EIV a été créé avec succès. Vous devez encore le télécharger manuellement.";
					}
					else
					{
						string result = "";

						{
							// A stored count is shown even when it is zero; with Error# "2" and
							// Warning# "1" the text is "Le transfert s'est déroulé avec succès.
							// Attention: 2 erreur(s), 1 avertissement(s)".
							if (this.values.TryGetValue (TransmissionReport.Strings.ErrorCount, out string counter))
							{
								result = counter + " erreur(s)";
							}
						}

						{
							if (this.values.TryGetValue (TransmissionReport.Strings.WarningCount, out string counter))
							{
								if (result.Length > 0)
								{
									result += ", ";
								}

								result = result + counter + " avertissement(s)";
							}
						}

						if (result.Length > 0)
						{
							result = " Attention: " + result;
						}

						return string.Format ("Le transfert s'est déroulé avec succès.{0}", result);
					}
				}
				else
				{
					// Only a null message becomes "Error"; an empty string comes back as it is.
					return errorMsg ?? "Error";
				}
			}
		}

		public bool IsOffline
		{
			get
			{
				// Only the presence of the key counts, not its value.
				return this.values.ContainsKey (TransmissionReport.Strings.Offline);
			}
		}

		public string RequestId
		{
			get
			{
				// Unlike the string indexer, this throws when the key is missing.
				return this.values[TransmissionReport.Strings.RequestId];
			}
		}

		public string ResponseId
		{
			get
			{
				return this.values[TransmissionReport.Strings.ResponseId];
			}
		}

		public DateTime SendDate
		{
			get
			{
				// The value is written in the sortable "s" format; a missing key gives null, which
				// DateTime.Parse rejects.
				return DateTime.Parse (this[TransmissionReport.Strings.SendDate]);
			}
		}

		public string Html
		{
			get
			{
				return this[TransmissionReport.Strings.Html];
			}
		}

		/// <summary>
		/// Returns null when the key is absent instead of throwing.
		/// </summary>
		public string this[string key]
		{
			get
			{
				string value;
				this.values.TryGetValue (key, out value);
				return value;
			}
		}

		public void Save(string path)
		{
			//	Enregistre un rapport en tant que simple fichier texte, plus tard
			//	susceptible d'être rechargé via le constructeur qui prend en entrée
			//	un chemin d'accès.

			var text = new StringBuilder ();
			foreach (var pair in this.values)
			{
				var value = pair.Value ?? "";

				text.Append (pair.Key);
				text.Append (": ");
				// Values are trimmed and every newline becomes '\r', so each entry stays on one
				// line; "a\r\nb" is written as "a\rb" and read back as "a\nb".
				text.Append (value.Trim ().Replace ("\r", "").Replace ("\n", "\r"));
				text.Append ("\n");
			}

			File.WriteAllText (path, text.ToString (), Encoding.UTF8);
			// Static and shared by all reports, and set only after the write returns.
			LastPath = path;
		}

		public static IEnumerable<TransmissionReport> LoadReports(string folderPath, bool sortAscending)
		{
			//	Liste tous les rapports de transfert contenus dans un dossier.

			foreach (var file in sortAscending ? Directory.GetFiles (folderPath, "*.info", SearchOption.TopDirectoryOnly).OrderBy<string, DateTime> ((@file) => File.GetLastWriteTimeUtc (@file)) : Directory.GetFiles (folderPath, "*.info", SearchOption.TopDirectoryOnly).OrderByDescending<string, DateTime> ((@file) => File.GetLastWriteTimeUtc (@file)))
			{
				// Files are ordered by last UTC write time, and the sequence is lazy. A file the
				// constructor cannot parse is skipped silently because its exception is swallowed.
				TransmissionReport report = null;
				try
				{
					report = new TransmissionReport (file);
				}
				catch (Exception)
				{
				}

				if (report != null)
				{
					yield return report;
				}
			}
		}

		public IEnumerable<string> GetMessages()
		{
			//	Retourne la liste des messages envoyés par Brirelio. Utilisé pour afficher
			//	le module de transfert du point de vue de l'utilisateur et pour le log interne.

			List<string> messages = new List<string> ();

			// Global notifications are ordered by key, which means by code string and not by the
			// order they arrived.
			messages.AddRange (values.Select (pair => new {key=pair.Key, pair=pair}).Where (a => a.key.StartsWith ("Notification.")).OrderBy (a => a.key).Select (a => a.pair.Value));

			// Each key has the form "<party>/<id>". For "PartyStatus.Bank/42" with status Done,
			// the lines are a separator, "Bank (42)", "Résultat : Done", then that party's
			// notification descriptions.
			var list1 = values.Select (pair => new {key=pair.Key, pair=pair}).Where (a => a.key.StartsWith ("PartyStatus.")).OrderBy (a => a.key).Select (a => a.key.Substring ("PartyStatus.".Length));
			foreach (string key in list1)
			{
				messages.Add (new string ('-', 80));
				string status = values["PartyStatus." + key];
				string about = key.Split ('/')[0];
				string state = key.Split ('/')[1];
				if (state.Length > 0)
				{
					state = string.Format (" ({0})", state);
				}
				messages.Add (string.Format ("{0}{1}", about, state));
				messages.Add (string.Format ("Résultat : {0}", status));
				string tag = "PartyNotif." + key + "/";
				// Only the text after the tab is kept, that is the description that
				// AddPartyNotification stored after the code.
				messages.AddRange (values.Select (pair => new { key = pair.Key, pair = pair }).Where (a => a.key.StartsWith (tag)).OrderBy (a => a.key).Select (a => a.pair.Value.Split (new[] { '\t' })).Select (parts => parts.Length > 1 ? parts[1] : ""));
			}

			return messages;
		}


		public void AddNotification(TransferEngine.Notification notification)
		{
			// A second notification with the same code replaces the earlier description.
			string key = "Notification." + notification.Code;
			this.values[key] = notification.Description;
		}

		public void AddParty(TransferEngine.State state)
		{
			// A null id leaves a trailing "/", so GetMessages shows the party name without
			// parentheses. The PartyUrl entry is saved but not read by GetMessages.
			string partyKey = "PartyStatus." + state.PartyName + "/" + (state.Id == null ? "" : state.Id);
			string urlKey = "PartyUrl." + state.PartyName + "/" + (state.Id == null ? "" : state.Id);

			this.values[partyKey] = state.Status.ToString ();

			if (state.Completion != null && state.Completion.Url != null)
			{
				this.values[urlKey] = state.Completion.FullUrl;
			}

			this.notificationIndex = 0;
		}

		public void AddPartyNotification(TransferEngine.State state, TransferEngine.Notification notification)
		{
			// Key is "PartyNotif.<party>/<id>/<n>", matching the "PartyNotif.<party>/<id>/" prefix
			// that GetMessages searches for. Adding the same party again restarts n at zero and
			// overwrites its earlier entries.
			string notifKey = "PartyNotif." + state.PartyName + "/" + (state.Id == null ? "" : state.Id) + "/" + this.notificationIndex.ToString (CultureInfo.InvariantCulture);
			this.values[notifKey] = notification.Code + "\t" + notification.Description;
			this.notificationIndex++;
		}

		public void SetErrorCount(int errorCount)
		{
			// Stored in invariant culture and shown as-is by BrirelioStatusMessage.
			this.values[TransmissionReport.Strings.ErrorCount] = errorCount.ToString (CultureInfo.InvariantCulture);
		}

		public void SetWarningCount(int warningCount)
		{
			this.values[TransmissionReport.Strings.WarningCount] = warningCount.ToString (CultureInfo.InvariantCulture);
		}

		public void AttachHtml(string html)
		{
			this.values[TransmissionReport.Strings.Html] = html;
		}
	}
}

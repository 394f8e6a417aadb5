using System;
using System.Xml;

namespace Quanotra.XGen.Commands
{
    /// <summary>
    /// The <c>BrirelioUploadCommand</c> class implements the <c>brirelio upload</c>
    /// command, which sends the payroll declaration to BrireLio.
    /// </summary>
    /// <example>
    /// brirelio upload "cu demo declaration.xml" with monitoring id 123456
    /// </example>
    public class BrirelioUploadCommand : BaseCommand
    {
        /// <summary>
        /// Runs the upload after the script line has been matched; Arguments[1] is the declaration
        /// file and Arguments[2] the monitoring id, in the order they appear in the pattern.
        /// </summary>
        public override void Execute(ScriptParser parser, ScriptSourceLine line)
        {
            if (parser.IsExecutionDisabled == true)
            {
                return;
            }

            string file = parser.DataProvider.EvalExpression(this.Arguments[1]).TextValue;
            string id = parser.DataProvider.EvalExpression(this.Arguments[2]).TextValue;

            XmlDocument document = new XmlDocument();
            // With no resolver, loading the declaration does not fetch external DTDs or entities.
            document.XmlResolver = null;
            document.Load (file);

            BrirelioUploadCommand.UploadXmlToBrirelio (document, id, parser.DataProvider.EvalExpression ("$language$").TextValue);
        }


        protected override string GetRegexSource()
        {
            return "brirelio upload " + BrirelioUploadCommand.TokenOrString + " (?:with|using) monitoring id " + BrirelioUploadCommand.TokenOrString + "\\s*$";
        }

        private static void Display(ConsoleColor color, string format, params object[] args)
        {
            if (Engine.IsSilent == true)
            {
                // In silent mode the console colour is left untouched and only the message is
                // written.
                BrirelioOption1Command.WriteToLog (format, args);
            }
            else
            {
                Console.ForegroundColor = color;
                BrirelioOption1Command.WriteToLog (format, args);
                // Resets the colour so later console output does not keep the message colour.
                Console.ResetColor ();
            }
        }

        private static void UploadXmlToBrirelio(XmlDocument document, string monitoringId, string language)
        {
            // Certificates are installed before any transfer engine is created, for both the
            // offline and the online path.
            Quanotra.Brirelio.Certificates.InstallCertificates ();
            Quanotra.Brirelio.Certificates.InstallRootCertificationAuthority ();
            
            Quanotra.Brirelio.TransferEngine engine = null;
            Quanotra.Brirelio.TransferEngine.Result result;

            //	Generate the .eiv file, if needed :
            if (BrirelioOption2Command.HasEivFile)
            {
                // This engine only writes the EIV file without encryption; it is kept so the
                // offline branch can read its RequestId.
                engine = new Quanotra.Brirelio.TransferEngine ();
				engine.OfflineOnly = true;
				engine.EncryptData = false;
                engine.EivPath = BrirelioOption2Command.EivFilePath;
                engine.Language = language;

                engine.Upload (document, monitoringId, out result);
            }

			//	Generate the log file in "mode offline":
			if (Engine.IsOffline)
			{
				// In offline mode a null engine means no EIV option was set, so no file and no
				// offline report exist.
				if (engine == null)
				{
					BrirelioUploadCommand.Display (ConsoleColor.Red, "ERROR: EIV not generated in offline mode.");
				}
				else
				{
					BrirelioUploadCommand.Display (ConsoleColor.Green, "OK: EIV created succesfully.");

					var offlineReport = Quanotra.Brirelio.TransmissionReport.CreateOfflineReport (engine.RequestId);
					offlineReport.Save ();
				}
			}
			else
			{
				//	Upload the document to BrireLio :
				engine = new Quanotra.Brirelio.TransferEngine ();
				engine.Language = language;

				// The online path builds a new engine, so any engine from the EIV step is
				// discarded here.
				using (Engine.NotifyWebActivity ())
				{
					// Ping and the interoperability check must both pass before uploading; on
					// either failure nothing is uploaded and no report is saved.
					if (engine.Ping () == false)
					{
						BrirelioUploadCommand.Display (ConsoleColor.Red, "ERROR: Cannot connect to brirelio server; PING failed.\n{0}", engine.LastError);
						return;
					}
					if (engine.CheckInteroperability () == false)
					{
						BrirelioUploadCommand.Display (ConsoleColor.Red, "ERROR: Cannot communicate with brirelio server; interoperability failure.\n{0}", engine.LastError);
						return;
					}

					// The SOAP log path must be set before Upload so the exchange is logged.
					if (BrirelioOption3Command.HasBrirelioLogPath)
					{
						engine.SoapLogPath = BrirelioOption3Command.BrirelioLogPath;
					}

					// A true result means the transfer ran; each notification coded "ERR" counts
					// as an error and every other code counts as a warning.
					if (engine.Upload (document, monitoringId, out result) == true)
					{
						var report       = new Brirelio.TransmissionReport (result);
						var htmlReport   = new HtmlReport ();
						int errorCount   = 0;
						int warningCount = 0;

						if (Engine.IsSilent == false)
						{
							Console.ForegroundColor = ConsoleColor.Green;
						}

						BrirelioUploadCommand.Display (ConsoleColor.Green, "OK: transfer completed successfully.\nRequestId: {0}\nResponseId: {1}", result.RequestId, result.ResponseId);

						// Notifications on the whole request are counted together with those of
						// each party below.
						foreach (var notification in result.Notifications)
						{
							BrirelioUploadCommand.Display (ConsoleColor.Yellow, "\t{0}: {1}", notification.Code, notification.Description);
							report.AddNotification (notification);

							if (notification.Code == "ERR")
							{
								errorCount++;
							}
							else
							{
								warningCount++;
							}
						}

						foreach (Quanotra.Brirelio.TransferEngine.State state in result.States)
						{
							htmlReport.BeginState (state.PartyName, state.Id, state.Status);
							report.AddParty (state);

							// The format puts the id right after the party name, for example "AHV7
							// : completed" with no separator.
							BrirelioUploadCommand.Display (ConsoleColor.Green, "{0}{2} : {1}{3}", state.PartyName, state.Status, state.Id, state.ContainsWarnings ? "; warnings :" : "");

							foreach (var notification in state.Notifications)
							{
								BrirelioUploadCommand.Display (ConsoleColor.Yellow, "\t{0}: {1}", notification.Code, notification.Description);
								report.AddPartyNotification (state, notification);
								
								if (notification.Code == "ERR")
								{
									errorCount++;
								}
								else
								{
									warningCount++;
								}
							}
							if (state.Completion != null)
							{
								htmlReport.AddCompletionUrl (state.Completion);
							}
							htmlReport.EndState ();
						}

						// Counts are set only after every notification is seen, e.g. two "ERR" and
						// one other give 2 errors and 1 warning.
						report.SetErrorCount (errorCount);
						report.SetWarningCount (warningCount);

						htmlReport.Save ();
						// The HTML is built once all parties are closed, so it is saved to its own
						// file and attached to the info report.
						report.AttachHtml (htmlReport.GetHtml ());
						report.Save ();
					}
					else
					{
						// A failed upload still saves a report built from the result, so the error
						// can be found later.
						var report = new Brirelio.TransmissionReport (result);
						BrirelioUploadCommand.Display (ConsoleColor.Red, "ERROR: {0}", result.ErrorMessage);
						report.Save ();
					}
				}
			}
        }
    }
}

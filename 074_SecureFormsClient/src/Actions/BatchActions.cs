/*
 * Runs two batch jobs against a cloud form service, using ServiceStack JSON calls and per-employee
 * encrypted forms. Import downloads the mandate's employees, unwraps each form's master key with
 * the manager key, decrypts the payload and passes the fields to a result builder. Sync compares a
 * local employee export with the remote id list. It then uploads new employees and those without a
 * URL, re-encrypts flagged ones and removes remote ids missing locally. Both entry points first
 * set the shared URL, API key, manager key and log path, which the private helpers and the logger
 * read, so they must run before any helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using Quanotra.Net;
using SecureFormsClient.Model;
using ServiceStack;

namespace SecureFormsClient.Actions
{
	public static class BatchActions
	{
		/// <summary>
		/// Set by Import and Sync on each run and read by the helpers below instead of being passed
		/// as parameters.
		/// </summary>
		private static string CloudUrl;
		private static string ApiKey;
		private static string ManagerKey;

		private static string logFilePath;

		public static int Import(string cloudUrl, string apiKey, string managerKey, DirectoryInfo resultDir)
		{
			// InitLogger deletes any existing import.log, so each run starts a fresh log.
			InitLogger(resultDir.FullName + "\\import.log");
			Logger("Import...");
			Logger("Result dir: {0}".Fmt(resultDir.FullName));

			CloudUrl = cloudUrl;
			ManagerKey = managerKey;
			ApiKey = apiKey;


			try
			{
				// The ten-minute timeout applies to every request made through this client.
				var client = new ServiceStack.JsonServiceClient(cloudUrl) {Timeout = new TimeSpan(0, 10, 0)};
				Logger("Get employees from mandate");
				var employees = client.Post(new SecureDataManager.ServiceModel.GetEmployeesWithActivityFromMandate
					{
						ApiKey = ApiKey
					});

				Logger("Reveived {0} employees from mandate".Fmt(employees.Count()));
				foreach (var apiEmployee in employees)
				{
					var securedFormData = apiEmployee.SecuredFormData;
					
					var filename = apiEmployee.LegacyEmployeeId + ".import";
					var resultFilePath = Path.Combine(resultDir.FullName, filename);
					var resultFile = new FileInfo(resultFilePath);

					// Employees without encrypted keys are skipped and get no .import file.
					if (apiEmployee.SecuredFormData.EncryptedKeys != null)
					{
						// Index 1 is the manager's entry, matching the order GenerateSecureForm
						// writes (employee at 0, manager at 1). The decrypted text is the Base64
						// master key, hence the second FromBase64String.
						var employeeKey = Convert.FromBase64String(Security.AES.Decrypt(securedFormData.EncryptedKeys[1].Key, Convert.FromBase64String(managerKey), securedFormData.EncryptedKeys[1].Iv));

						var payloadJsonWithPrefix = Security.AES.Decrypt(Convert.FromBase64String(securedFormData.EncryptedPayload), employeeKey, securedFormData.MasterIv);
						// Drops the 16-character prefix added before encryption, e.g.
						// "0000000000000000[{...}]" becomes "[{...}]".
						var employeeDataJson = payloadJsonWithPrefix.Substring(16);

						Logger("Write result file: {0}".Fmt(resultFile.FullName));
						Salaire.ResultBuilder.BuildResultJson(employeeDataJson.FromJson<WebFormField[]>(), resultFile);
					}
				}

				Logger("Import Done");
				return 0;
			}
			catch (Exception ex)
			{
				LogError("Error during import:", ex);
				// Any exception, including one for a single employee, aborts the whole import and
				// returns 500 instead of 0.
				return 500;
			}
		}

		public static int Sync(string cloudUrl, string apiKey, string managerKey, FileInfo employeesFile, FileInfo resultFile)
		{
			InitLogger(employeesFile.FullName + ".sync.log");
			Logger("Sync...");
			Logger("Result file: {0}".Fmt(resultFile.FullName));

			CloudUrl = cloudUrl;
			ManagerKey = managerKey;
			ApiKey = apiKey;

			try
			{
				var client = new ServiceStack.JsonServiceClient(CloudUrl) {Timeout = new TimeSpan(0, 10, 0)};

				// The export file is read as UTF-16 (Encoding.Unicode).
				var resultJson = File.ReadAllText(employeesFile.FullName, Encoding.Unicode);
				var localEmployees = resultJson.FromJson<CresusSalaireDataModel>();
				var remoteEmployeesIds = new HashSet<string>(client.Post(new SecureDataManager.ServiceModel.GetEmployeesIdsFromMandate{
						ApiKey = ApiKey
					}));

				// Field 33FKL1EN5 supplies the employee id. First throws if an employee lacks it,
				// which aborts the sync.
				var localEmployeesIds = new HashSet<string>(from e in localEmployees.employees select e.fields.Where(f => f.id == "33FKL1EN5").First().value);
				Logger(localEmployeesIds.Count() + " local employees");

				// This is a deferred query, so each Count, Where or Union below re-runs the
				// projection and builds new WebFormEmployee objects. Fields JQ16PXRQ1 and
				// YWF22T1T1 supply the up-to-date marker and the URL.
				var localEmployeesList = from e in localEmployees.employees select
					new WebFormEmployee
					{
						Id = e.fields.Where(f => f.id == "33FKL1EN5").First().value,
						isUpToDate = e.fields.Where(f => f.id == "JQ16PXRQ1").First().value,
						Url = e.fields.Where(f => f.id == "YWF22T1T1").First().value,
						fields = (from f in e.fields
								  select new WebFormField
								  {
									  Id = f.id,
									  Value = f.value,
									  Labels = new WebFormLabels(f.labels),
									  PossibleValues = new WebFormSelection(f.selection_values_fr, f.selection_values_de),
									  HasChanged = f.is_modified,
									  HasComment = f.has_comment,
									  EmployeeComment = f.employee_comment,
									  ManagerComment = f.manager_comment,
									  InfoFr = f.info_fr,
									  InfoDe = f.info_de
								  })
					};
				Logger(localEmployeesList.Count() + " employees to sync");

				// Ids unknown remotely are new, and known ids with an empty URL are exported
				// again. Example: local {1,2,3}, remote {2,3}, employee 2 with no URL, so 1 and 2
				// are exported.
				var employeeToExport = localEmployeesList.Where(e => !remoteEmployeesIds.Contains(e.Id));
				Logger(employeeToExport.Count() + " new employees to export");

				var obsoleteEmployeesToExport = localEmployeesList.Where(e => remoteEmployeesIds.Contains(e.Id) && e.Url.IsNullOrEmpty());
				Logger(obsoleteEmployeesToExport.Count() + " outdated employees to export");

				var totalEmployeesToExport = employeeToExport.Union(obsoleteEmployeesToExport);
				Logger(totalEmployeesToExport.Count() + " total employees to export");

				ExportNewEmployeesToFolder(totalEmployeesToExport, resultFile);

				// Only remote employees whose marker reads exactly "0.00" are re-encrypted and
				// sent.
				var employeesToUpdate = localEmployeesList.Where(e => remoteEmployeesIds.Contains(e.Id) && e.isUpToDate == "0.00");
				Logger(employeesToUpdate.Count() + " employees to update");

				UpdateEmployees(employeesToUpdate);

				// Remote ids absent locally are removed, e.g. remote {2,3,4} and local {1,2,3}
				// deletes 4.
				var employeesToDelete = remoteEmployeesIds.Where(e => !localEmployeesIds.Contains(e));

				Logger(employeesToDelete.Count() + " employees to delete");
				DeleteOldEmployees(employeesToDelete);
				// The input file is deleted only after every step succeeds, and stays in place
				// when an exception occurs.
				employeesFile.Delete();
				Logger("Sync Done");
				return 0;
			}
			catch (Exception ex)
			{
				LogError("Error during sync:", ex);
				return 500;
			}
		}


		/// <summary>
		/// Sends nothing when the list is empty. Ids go out as Int64, so a non-numeric id throws
		/// FormatException before the request.
		/// </summary>
		private static void DeleteOldEmployees(IEnumerable<string> employeesIdToDelete)
		{
			if (!employeesIdToDelete.Any())
				return;

			var client = new ServiceStack.JsonServiceClient(CloudUrl);

			Logger("Sending employee to remove...");
			client.Post(new SecureDataManager.ServiceModel.RemoveEmployeesFromMandate
				{
					ApiKey = ApiKey,
					LegacyEmployeeIds = employeesIdToDelete.Select(id => Convert.ToInt64(id)).ToList()
				});
			Logger("Done");
		}

		/// <summary>
		/// Fetches each employee's decryption kit and unwraps the master key with the manager key.
		/// It then encrypts the current fields and sends only those whose ciphertext hash differs
		/// from the stored PayloadMD5.
		/// </summary>
		private static void UpdateEmployees(IEnumerable<WebFormEmployee> employeesToUpdate)
		{
			if (!employeesToUpdate.Any())
				return;

			var client = new ServiceStack.JsonServiceClient(CloudUrl) { Timeout = new TimeSpan(0, 10, 0) };

			var employeeIds = new List<long>();
			var employeesSecureData = new List<SecureDataManager.ServiceModel.EmployeeSecureData>();

			foreach (var empl in employeesToUpdate) { employeeIds.Add(Convert.ToInt64(empl.Id)); }

			Logger("Getting " + employeeIds.Count() + " employees decryption kit");
			var managerEmployeeKits = client.Post(new SecureDataManager.ServiceModel.GetManagerDecryptionKitForEmployees{
					ApiKey = ApiKey,
					EmployeeIds = employeeIds
				});
			Logger("Received " + managerEmployeeKits.Count() + " decryption kit");

			foreach (var employeeKit in managerEmployeeKits)
			{
				try
				{
					var employeeKey = Convert.FromBase64String(Security.AES.Decrypt(employeeKit.EncryptedMasterKey, Convert.FromBase64String(ManagerKey), employeeKit.ManagerIv));
					// First throws if a kit's id matches no local employee, and the catch below
					// then stops the loop.
					var employeeToUpdate = employeesToUpdate.Where(e => Convert.ToInt64(e.Id) == employeeKit.LegacyEmployeeId).First();
					// Uses the same 16-zero prefix as GenerateSecureForm, so Import's
					// Substring(16) strips it.
					var employeeData = Convert.ToBase64String(Security.AES.Encrypt("0000000000000000" + employeeToUpdate.fields.ToList().ToJson(), employeeKey, employeeKit.MasterIv));

					// An equal hash means the stored payload already matches, so this employee is
					// left out.
					if (SecureDataManager.Security.Md5.Hash(employeeData) != employeeKit.PayloadMD5)
					{
						var empSecData = new SecureDataManager.ServiceModel.EmployeeSecureData{
							LegacyEmployeeId = Convert.ToInt64(employeeToUpdate.Id),
							SecureFormData = new SecureDataManager.Security.SecureFormDataObject{
								EncryptedPayload = employeeData
							}
						};

						Logger("Employee {0} added to update pack".Fmt(employeeKit.LegacyEmployeeId));
						employeesSecureData.Add(empSecData);
					}
					else
					{
						Logger("Identical payload detected for employee {0}, skipping".Fmt(employeeKit.LegacyEmployeeId));
					}
				}
				catch (Exception ex)
				{
					LogError("Error during local update. ID:" + employeeKit.LegacyEmployeeId + " Error: ", ex);
					// break skips the remaining kits, but entries already collected are still sent
					// below.
					break;
				}
			}

			if(employeesSecureData.Any())
			{
				Logger("Sending update...");
				client.Post(new SecureDataManager.ServiceModel.UpdateEmployeesSecureData{
						ApiKey = ApiKey,
						Employees = employeesSecureData
					});
				Logger("Update Done");
			}
			else
			{
				Logger("Nothing to send, Done");
			}
			
		}

		/// <summary>
		/// Generates keys and encrypted forms for every employee, then uploads them all in one
		/// AddEmployeesToMandate call. Afterwards it writes access data for each returned employee
		/// to the result file.
		/// </summary>
		private static void ExportNewEmployeesToFolder(IEnumerable<WebFormEmployee> employeesToExport, FileInfo resultFile)
		{
			if (!employeesToExport.Any())
				return;

			var client = new ServiceStack.JsonServiceClient(CloudUrl) { Timeout = new TimeSpan(0, 10, 0), ReadWriteTimeout = new TimeSpan(0, 10, 0) };

			var employeesAccoreda = new List<EmployeeAccessData>();
			var employeesSecureData = new List<SecureDataManager.ServiceModel.EmployeeSecureData>();
			var employeesKeys = new Dictionary<string, byte[]>();

			foreach (var employeeToExport in employeesToExport)
			{
				var employeeId = employeeToExport.Id;
				var employeeKey = GenerateKey();
				var employeeSecureData = GenerateSecureForm(employeeToExport, employeeKey);
				// The URL id is the hex text of a generated key with BitConverter's dashes
				// removed, e.g. "0A-1B" becomes "0A1B".
				var employeeUrlId = BitConverter.ToString(Security.KeyGen.GenerateKey()).Replace("-", "");

				var empSecData = new SecureDataManager.ServiceModel.EmployeeSecureData
					{
						UrlId = employeeUrlId,
						LegacyEmployeeId = Convert.ToInt64(employeeId),
						SecureFormData = employeeSecureData
					};

				employeesSecureData.Add(empSecData);
				// Dictionary.Add throws on a duplicate employee id, before anything is uploaded.
				employeesKeys.Add(employeeId, employeeKey);
			}

			try
			{
				Logger("Sending new employee...");
				var dalEmployees = client.Post(new SecureDataManager.ServiceModel.AddEmployeesToMandate
				{
					ApiKey = ApiKey,
					Employees = employeesSecureData
				});

				Logger("Done");
				foreach (var empl in dalEmployees)
				{
					// Returned entries without form data get no access record.
					if (empl.SecuredFormData != null)
					{
						var employeeKey = employeesKeys[empl.LegacyEmployeeId.ToString()];

						var employeeAccess = new EmployeeAccessData
						{
							EmployeeId = empl.LegacyEmployeeId.ToString(),
							EmployeeKey = Convert.ToBase64String(employeeKey),
							EmployeeUrl = "{4}/secureforms/{0}/{5}/{1}/{2}#{3}".Fmt(empl.UrlId, empl.CustomerId, empl.LegacyEmployeeId, Convert.ToBase64String(employeeKey), CloudUrl, empl.MandateId),
							ManagerUrl = "{4}/secureforms/{0}/{5}/{1}/{2}#{3}".Fmt(empl.UrlId, empl.CustomerId, empl.LegacyEmployeeId, ManagerKey, CloudUrl, empl.MandateId)
						};

						employeesAccoreda.Add(employeeAccess);
					}
				}
			}
			catch (Exception ex)
			{
				// Upload errors are logged and rethrown, so no result file is written and the
				// sync fails.
				LogError("Error during export:", ex);
				throw;
			}

			// Reached only after a successful upload. It overwrites resultFile with the JSON list
			// using Encoding.Default.
			File.WriteAllText(resultFile.FullName, employeesAccoreda.ToJson(), Encoding.Default);
		}

		/// <summary>
		/// Each form gets a fresh master key and IV. The master key is wrapped once per role and
		/// encrypts the prefixed field JSON. ManagerKey must already be set and is read as Base64.
		/// </summary>
		public static SecureDataManager.Security.SecureFormDataObject GenerateSecureForm(WebFormEmployee employeeToExport, byte[] employeeKey)
		{
			var masterKey = Security.KeyGen.GenerateKey();
			var masterIv = Security.KeyGen.GenerateKey();

			// Import reads EncryptedKeys[1] as the manager copy, so this order must hold.
			var encryptedMasterKeys = new SecureDataManager.Security.EncryptedKey[2]
				{
					GetEncryptedMasterKeyForEmployee(masterKey, employeeKey),
					GetEncryptedMasterKeyForManager(masterKey, Convert.FromBase64String(ManagerKey))
				};

			var encryptedPayload = Security.AES.Encrypt("0000000000000000" + employeeToExport.fields.ToList().ToJson(), masterKey, masterIv);

			var securedFormData = new SecureDataManager.Security.SecureFormDataObject
				{
					EncryptedKeys = encryptedMasterKeys,
					MasterIv = masterIv,
					EncryptedPayload = Convert.ToBase64String(encryptedPayload)
				};

			return securedFormData;
		}



		public static string GenerateStringKey()
		{
			return Convert.ToBase64String((Security.KeyGen.GenerateKey()));
		}

		public static byte[] GenerateKey()
		{
			return Security.KeyGen.GenerateKey();
		}

		public static SecureDataManager.Security.EncryptedKey GetEncryptedMasterKeyForEmployee(byte[] masterKey, byte[] employeeKey)
		{
			var iv = Security.KeyGen.GenerateKey();
			// The master key is encrypted as its Base64 text, so decrypting yields a string that
			// must be Base64-decoded, as Import and UpdateEmployees do.
			var key = Security.AES.Encrypt(Convert.ToBase64String(masterKey), employeeKey, iv);

			var encryptedSecuredFormKeyForEmployee = new SecureDataManager.Security.EncryptedKey
				{
					Key = key,
					Iv = iv,
					Role = "Employee"
				};

			return encryptedSecuredFormKeyForEmployee;
		}

		public static SecureDataManager.Security.EncryptedKey GetEncryptedMasterKeyForManager(byte[] masterKey, byte[] managerKey)
		{
			var iv = Security.KeyGen.GenerateKey();
			var key = Security.AES.Encrypt(Convert.ToBase64String(masterKey), managerKey, iv);

			var encryptedSecuredFormKeyForEmployee = new SecureDataManager.Security.EncryptedKey
				{
					Key = key,
					Iv = iv,
					Role = "Manager"
				};

			return encryptedSecuredFormKeyForEmployee;
		}

		/// <summary>
		/// Sets the shared log path and deletes any existing file at it. Logger and LogError need
		/// this first, since the path is otherwise null.
		/// </summary>
		public static void InitLogger(string resultFile)
		{
			logFilePath = resultFile;
			ClearCurrentLogger();
		}

		public static void Logger(string line)
		{
			// Opens in append mode and closes after each line, so every entry is written out
			// before the next step runs.
			var logWriter = new StreamWriter(logFilePath, true);
			logWriter.WriteLine("[{0}] {1}".Fmt(DateTime.Now, line));
			logWriter.Close();
		}

		/// <summary>
		/// Builds one timestamped entry from the label and the exception's message, help link,
		/// source, stack trace and target site.
		/// </summary>
		public static void LogError(string label, Exception ex)
		{
			var errorLog = new StringBuilder();

			errorLog.Append(label);
			errorLog.Append("\nMessage ---\n{0}".Fmt(ex.Message));
			errorLog.Append("\nHelpLink ---\n{0}".Fmt(ex.HelpLink));
			errorLog.Append("\nSource ---\n{0}".Fmt(ex.Source));
			errorLog.Append("\nStackTrace ---\n{0}".Fmt(ex.StackTrace));
			errorLog.Append("\nTargetSite ---\n{0}".Fmt(ex.TargetSite));

			var logWriter = new StreamWriter(logFilePath, true);
			logWriter.WriteLine("[{0}] {1}".Fmt(DateTime.Now, errorLog));
			logWriter.Close();
		}

		public static void ClearCurrentLogger()
		{
			if (File.Exists(logFilePath))
				File.Delete(logFilePath);
		}
	}
}

/*
 * Keeps EBICS user records (user, partner, bank, letters, bank keys and sync date) as documents in
 * the "EbicsUsers" collection, keyed by their "Identification" value. Changes are emitted as
 * domain events. OnEvent turns each recognised event into an insert, update or delete on those
 * documents. Key stores are not stored as events: they go to a separate certificate manager, which
 * also handles this engine's save and restore. Import and export convert a user between stored
 * documents and a zip of JSON files with matching names, so an exported archive can be imported
 * again.
 */
namespace Quanotra.Banking.Engine.Implementation.Ebics
{
	using System;

	using System.Collections.Generic;
	using System.Linq;

	using System.Reactive.Linq;

	using Base;
	using Base.Utils;
	using Base.Utils.Archive;
	using Base.Extensions;

	using Exceptions;

	using Model.Ebics;
	using Model.Ebics.Factories;

	using EventStore.Events;

	using Base.Config;

	using LiteDB;

	using Storage.Database;
	using Utils;

	using Model.Save;

	internal class EbicsEngine : Engine, Banking.Engine.Ebics.IEbicsEngine
	{
		/// <summary>
		/// Holds each user's key store certificate outside the event-driven documents. Key store
		/// reads and writes, removal, disposal, save and restore all go through it.
		/// </summary>
		private readonly CertificatesManager Certificates;

		public EbicsEngine(IEngineProvider engineProvider, EngineContext context) : base(engineProvider, context, "EbicsUsers", "Identification")
		{
			Certificates = new CertificatesManager(context.Config, context.LogOperations);
			// Loaded at construction, so certificate lookups work as soon as the engine exists.
			Certificates.Load();
		}

		public override void Dispose()
		{
			Certificates.Dispose();
		}

		public override IObservable<double> Save(IUserConfig config, string folder, ISaveContent saveContent)
		{
			return Certificates.Save(config, folder, saveContent);
		}

		public override IObservable<double> Restore(IUserConfig config, string folder, int storeVersion)
		{
			return Certificates.Restore(config, folder, storeVersion);
		}

		/// <summary>
		/// Dispatches on the event's type string; each case casts to the matching event interface.
		/// Unrecognised types, including the restore event emitted by RestoreUser, fall through to
		/// the default branch and leave the documents unchanged.
		/// </summary>
		public override void OnEvent(string evtId, IDomainEvent evt)
		{
			switch (evt.Type)
			{
				case "EbicsUserCreated":
					this.InsertElements
					(
						new { Identification = (evt as IEbicsUserCreated).EbicsId, (evt as IEbicsUserCreated).User, (evt as IEbicsUserCreated).Partner, (evt as IEbicsUserCreated).Bank, (evt as IEbicsUserCreated).Date }
					);
					break;
				case "EbicsBankKeysSaved":
					// Each key and digest byte array is wrapped by FormatUtils before storing.
					// GetBankKeys and ImportUser reverse this with UnwrapFile, so both sides must
					// use the same wrapping.
					this.UpdateElement(new { BankKeys = new { E002Key = FormatUtils.Instance.WrapByteArray((evt as IEbicsBankKeysSaved).E002Key), E002Digest = FormatUtils.Instance.WrapByteArray((evt as IEbicsBankKeysSaved).E002Digest), X002Key = FormatUtils.Instance.WrapByteArray((evt as IEbicsBankKeysSaved).X002Key), X002Digest = FormatUtils.Instance.WrapByteArray((evt as IEbicsBankKeysSaved).X002Digest) } }, (evt as IEbicsBankKeysSaved).EbicsId);
					break;
				case "EbicsLettersSaved":
					this.UpdateElement(new { (evt as IEbicsLettersSaved).Letters }, (evt as IEbicsLettersSaved).EbicsId);
					break;
				case "EbicsUserDeleted":
					this.DeleteElement((evt as IEbicsUserDeleted).EbicsId);
					break;
				case "EbicsSynchronized":
					// Overwrites the Date first stored at creation, so Date holds the latest of
					// creation or synchronisation.
					this.UpdateElement(new { (evt as IEbicsSynchronized).Date }, (evt as IEbicsSynchronized).EbicsId);
					break;
				default:
					break;
			}
		}

		public void CreateUser(IUserConfig config, Guid ebicsId, string password, IEbicsUser user, IEbicsPartner partner, IEbicsBank bank)
		{
			// Only emits the creation event with the current local time; the stored document comes
			// from OnEvent handling "EbicsUserCreated".
			EmitEvent(config, EventFactory.EbicsUserCreated(ebicsId, user, partner, bank, DateTime.Now));
		}

		public void RestoreUser(IUserConfig config, Guid ebicsId)
		{
			var user = GetUser(config, ebicsId);
			var partner = GetPartner(config, ebicsId);
			var letters = GetLetters(config, ebicsId);
			var activated = IsActivated(config, ebicsId);

			// Rebuilds the restore event from what is already stored, with activation taken from
			// whether bank keys exist.
			EmitEvent(config, EventFactory.EbicsUserRestored(ebicsId, user.Identification, partner.Partner.Identification, partner.Partner.HostId, letters, activated));
		}

		public void SaveKeyStore(IUserConfig config, Guid ebicsId, IEbicsKeyStore keyStore)
		{
			// The existence check matters because certificates are stored apart from the user
			// documents. Without it, a certificate could be kept for an id that has no document.
			if (!UserExists(config, ebicsId))
			{
				throw new Exception($"Ebics user {ebicsId} does not exist");
			}
			Certificates.SetCertificate(config, ebicsId, keyStore.Store);
		}

		public void SaveBankKeys(IUserConfig config, Guid ebicsId, IEbicsBankKeys bankKeys)
		{
			EmitEvent(config, EventFactory.EbicsBankKeysSaved(ebicsId, bankKeys.E002Key, bankKeys.E002Digest, bankKeys.X002Key, bankKeys.X002Digest));
		}

		public void SaveLetters(IUserConfig config, Guid ebicsId, IEbicsLetters letters)
		{
			EmitEvent(config, EventFactory.EbicsLettersSaved(ebicsId, letters));
		}

		public void DeleteUser(IUserConfig config, Guid ebicsId)
		{
			// The deletion event is emitted before the certificate is removed.
			EmitEvent(config, EventFactory.EbicsUserDeleted(ebicsId));
			Certificates.RemoveCertificate(config, ebicsId);
		}

		public void ImportUser(IUserConfig config, Guid ebicsId, IFile archive)
		{
			var userFactory = InterfaceProvider.Provide<IEbicsUserFactory>();
			var partnerFactory = InterfaceProvider.Provide<IEbicsPartnerFactory>();
			var bankFactory = InterfaceProvider.Provide<IEbicsBankFactory>();
			var bankKeysFactory = InterfaceProvider.Provide<IEbicsBankKeysFactory>();
			var ebicsKeyStoreFactory = InterfaceProvider.Provide<IEbicsKeyStoreFactory>();
			var lettersFactory = InterfaceProvider.Provide<IEbicsLettersFactory>();
			var fileFactory = InterfaceProvider.Provide<IFileFactory>();

			IEnumerable<IFile> files = null;

			try
			{
				// Any failure while unarchiving is reported as an invalid file, with the cause
				// kept as the inner exception.
				files = archive.Unarchive();
			}
			catch (Exception e)
			{
				throw new EbicsException("Invalid Ebics archive file", EbicsException.Errors.InvalidFile, e);
			}

			IEbicsUser user = null;
			IEbicsPartner partner = null;
			IEbicsBank bank = null;
			IEbicsKeyStore ebicsKeyStore = null;
			IEbicsLetters letters = null;
			byte[] e002Key = null;
			byte[] e002Digest = null;
			byte[] x002Key = null;
			byte[] x002Digest = null;

			try
			{
				// user.json, partner.json, bank.json and letters.json are required. Single throws
				// if a file is missing or appears twice, and the catch below turns that into an
				// EbicsException.
				user = userFactory.CreateFromJson(files.Where(file => file.FileName == "user.json").Single().Content.ToUTF8String());
				partner = partnerFactory.CreateFromJson(files.Where(file => file.FileName == "partner.json").Single().Content.ToUTF8String());
				bank = bankFactory.CreateFromJson(files.Where(file => file.FileName == "bank.json").Single().Content.ToUTF8String());
				letters = lettersFactory.CreateFromJson(files.Where(file => file.FileName == "letters.json").Single().Content.ToUTF8String());

				// The key store and the four bank key files are optional. SingleOrDefault yields
				// null when a file is absent, but still throws when a name appears more than once.
				var keyStoreFile = files.Where(file => file.FileName == "keystore.cer").SingleOrDefault();

				if (keyStoreFile != null)
				{
					ebicsKeyStore = ebicsKeyStoreFactory.Create(keyStoreFile.Content);
				}

				var e002KeyFile = files.Where(file => file.FileName == "e002key.json").SingleOrDefault();

				if (e002KeyFile != null)
				{
					e002Key = FormatUtils.Instance.UnwrapFile(e002KeyFile.Content.ToUTF8String());
				}

				var e002DigestFile = files.Where(file => file.FileName == "e002digest.json").SingleOrDefault();

				if (e002DigestFile != null)
				{
					e002Digest = FormatUtils.Instance.UnwrapFile(e002DigestFile.Content.ToUTF8String());
				}

				var x002KeyFile = files.Where(file => file.FileName == "x002key.json").SingleOrDefault();

				if (x002KeyFile != null)
				{
					x002Key = FormatUtils.Instance.UnwrapFile(x002KeyFile.Content.ToUTF8String());
				}

				var x002DigestFile = files.Where(file => file.FileName == "x002digest.json").SingleOrDefault();

				if (x002DigestFile != null)
				{
					x002Digest = FormatUtils.Instance.UnwrapFile(x002DigestFile.Content.ToUTF8String());
				}
			}
			catch (Exception e)
			{
				throw new EbicsException("Ebics user state is invalid", EbicsException.Errors.InvalidFile, e);
			}

			// Creation is emitted first because SaveKeyStore below throws unless UserExists finds
			// the user's document.
			EmitEvent(config, EventFactory.EbicsUserCreated(ebicsId, user, partner, bank, DateTime.Now));

			if (ebicsKeyStore != null)
			{
				SaveKeyStore(config, ebicsId, ebicsKeyStore);
			}

			EmitEvent(config, EventFactory.EbicsLettersSaved(ebicsId, letters));

			// Bank keys are saved only when all four parts were present. For example, an archive
			// with e002key.json but no x002digest.json imports the user without bank keys, so
			// IsActivated returns false.
			if (e002Key != null && e002Digest != null && x002Key != null && x002Digest != null)
			{
				EmitEvent(config, EventFactory.EbicsBankKeysSaved(ebicsId, e002Key, e002Digest, x002Key, x002Digest));
			}
		}

		public IFile ExportUser(IUserConfig config, Guid ebicsId)
		{
			// The archive is zip, named after the id, with the same file names that ImportUser
			// reads.
			var archiver = InterfaceProvider.Provide<IArchiverFactory>().Create(ArchiveFormats.Zip);
			var fileFactory = InterfaceProvider.Provide<IFileFactory>();

			var files = new List<IFile>();

			try
			{
				files = new List<IFile>()
				{
					fileFactory.Create("user.json", this.ExtractElement(ebicsId, "User").AsDocument.ToString().ToUTF8Bytes()),
					fileFactory.Create("partner.json", this.ExtractElement(ebicsId, "Partner").AsDocument.ToString().ToUTF8Bytes()),
					fileFactory.Create("bank.json", this.ExtractElement(ebicsId, "Bank").AsDocument.ToString().ToUTF8Bytes()),
					fileFactory.Create("letters.json", this.ExtractElement(ebicsId, "Letters").AsDocument.ToString().ToUTF8Bytes()),
				};

				var bankKeys = this.ExtractElement(ebicsId, "BankKeys");

				// Bank key files are added only when the stored document has a non-null BankKeys
				// field, which mirrors the optional handling in ImportUser.
				if (bankKeys != null & !bankKeys.IsNull)
				{
					files.AddRange(new List<IFile>()
					{
						fileFactory.Create("e002key.json", bankKeys.AsDocument.Field("E002Key").AsDocument.ToString().ToUTF8Bytes()),
						fileFactory.Create("e002digest.json", bankKeys.AsDocument.Field("E002Digest").AsDocument.ToString().ToUTF8Bytes()),
						fileFactory.Create("x002key.json", bankKeys.AsDocument.Field("X002Key").AsDocument.ToString().ToUTF8Bytes()),
						fileFactory.Create("x002digest.json", bankKeys.AsDocument.Field("X002Digest").AsDocument.ToString().ToUTF8Bytes()),
					});
				}

				// A user with no certificate gives a null key store here, so no keystore.cer is
				// written.
				var keyStore = GetKeyStore(config, ebicsId)?.Store;

				if (keyStore != null)
				{
					files.Add(fileFactory.Create("keystore.cer", keyStore));
				}
			}
			catch (Exception e)
			{
				// Any failure while reading the stored document, such as a missing required field,
				// becomes an InvalidEbicsUserStateException that keeps the cause.
				throw new InvalidEbicsUserStateException("Invalid ebics user state", e);
			}

			return archiver.Archive($"{ebicsId}.zip", files);
		}

		public IEbicsUser GetUser(IUserConfig config, Guid ebicsId)
		{
			// The sub-document is serialised back to JSON and parsed by the factory. The same
			// pattern is used for partner, bank and letters.
			var json = this.ExtractElement(ebicsId, "User").AsDocument.ToString();

			return InterfaceProvider.Provide<IEbicsUserFactory>().CreateFromJson(json);
		}

		public IEbicsPartner GetPartner(IUserConfig config, Guid ebicsId)
		{
			var json = this.ExtractElement(ebicsId, "Partner").AsDocument.ToString();

			return InterfaceProvider.Provide<IEbicsPartnerFactory>().CreateFromJson(json);
		}

		public IEbicsBank GetBank(IUserConfig config, Guid ebicsId)
		{
			var json = this.ExtractElement(ebicsId, "Bank").AsDocument.ToString();

			return InterfaceProvider.Provide<IEbicsBankFactory>().CreateFromJson(json);
		}

		public IEbicsLetters GetLetters(IUserConfig config, Guid ebicsId)
		{
			var json = this.ExtractElement(ebicsId, "Letters").AsDocument.ToString();

			return InterfaceProvider.Provide<IEbicsLettersFactory>().CreateFromJson(json);
		}

		public IEbicsKeyStore GetKeyStore(IUserConfig config, Guid ebicsId)
		{
			// Returns null when no certificate is stored, instead of asking the factory to build
			// from nothing.
			var cert = Certificates.GetCertificate(config, ebicsId);

			if (cert == null)
			{
				return null;
			}

			return InterfaceProvider.Provide<IEbicsKeyStoreFactory>().Create(cert);
		}

		public IEbicsBankKeys GetBankKeys(IUserConfig config, Guid ebicsId)
		{
			// Dotted paths read single fields inside BankKeys. Each value is unwrapped from the
			// form written by OnEvent.
			var e002Key = FormatUtils.Instance.UnwrapFile(this.ExtractElement(ebicsId, "BankKeys.E002Key").AsDocument.ToString());
			var e002Digest = FormatUtils.Instance.UnwrapFile(this.ExtractElement(ebicsId, "BankKeys.E002Digest").AsDocument.ToString());
			var x002Key = FormatUtils.Instance.UnwrapFile(this.ExtractElement(ebicsId, "BankKeys.X002Key").AsDocument.ToString());
			var x002Digest = FormatUtils.Instance.UnwrapFile(this.ExtractElement(ebicsId, "BankKeys.X002Digest").AsDocument.ToString());

			// The factory takes both keys before both digests, which differs from the key, digest,
			// key, digest order used in the bank keys saved event.
			return InterfaceProvider.Provide<IEbicsBankKeysFactory>().Create
				(
					e002Key, x002Key, e002Digest, x002Digest
				);
		}

		public void UpdateLastSynchroDate(IUserConfig config, Guid ebicsId)
		{
			EmitEvent(config, EventFactory.EbicsSynchronized(ebicsId, DateTime.Now));
		}

		public bool IsActivated(IUserConfig config, Guid ebicsId)
		{
			// Activation means only that a non-null BankKeys field exists. It is set by the bank
			// keys saved event.
			return !this.ExtractElement(ebicsId, "BankKeys").IsNull;
		}

		public bool UserExists(IUserConfig config, Guid ebicsId)
		{
			return this.ElementExists(ebicsId);
		}

		public IEnumerable<Guid> GetExistingUsers(IUserConfig config, string userId, string partnerId, string hostId)
		{
			// Matches documents whose user, partner and bank host ids all equal the given values.
			// The partner and bank ids sit one level deeper, under Partner.Partner and Bank.Bank.
			var userIdQuery = Query.And(Query.EQ("User.Identification", new BsonValue(userId)), Query.EQ("Partner.Partner.Identification", new BsonValue(partnerId)));
			var query = Query.And(userIdQuery, Query.EQ("Bank.Bank.HostId", new BsonValue(hostId)));

			// Skips 0 and takes up to int.MaxValue documents, so every match is returned.
			var results = Collection.Find(query, 0, int.MaxValue);

			// ToList runs the query now, so the caller gets a fixed list of ids rather than a lazy
			// query over the collection.
			return results.Select(doc => doc["Identification"].AsGuid).ToList();
		}
	}
}

/*
 * Holds the English text table that Messages selects for every culture whose language is not
 * French. Keys fall into groups: dotted application and request status messages, six-digit EBICS
 * return codes, order and file format identifiers, and labels for the initialization letters.
 * Entries containing {0} are composite format strings that expect one argument, such as a user ID
 * or a segment number. Lookups are exact and case-sensitive, because the dictionary uses the
 * default string comparer.
 */
namespace Quanotra.Ebics.Core.Text
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Static holder for the table; being internal, it is reachable from outside this assembly only
  /// through types such as Messages.
  /// </summary>
  internal static class ResourcesEnUs
  {
    /// <summary>
    /// Built once by a collection initializer that calls Add for each pair, so a duplicate key
    /// throws while the class is initialized and leaves the whole table unusable. Return codes stay
    /// strings because their leading zeros matter: "000000" and "011000" would collapse as numbers.
    /// Letter.dateFormat and Letter.timeFormat are .NET custom format patterns giving
    /// day.month.four-digit-year and a 24-hour hour:minute. Messages keeps a reference to this same
    /// dictionary, so an entry changed at runtime shows in every English Messages instance. A key
    /// added here needs a French counterpart, or French lookups return the placeholder.
    /// </summary>
    public static Dictionary<string, string> Messages = new Dictionary<string, string>
    {
      { "app.cache.clear", "Clearing traces cache" },

      { "app.quit.banks", "Saving {0} bank information" },
      { "app.quit.error", "Error while saving users information" },
      { "app.quit.partners", "Saving {0} partner information" },
      { "app.quit.users", "Saving {0} user information" },

      { "download.file.error", "Cannot download the requested file" },

      { "hia.request.send", "Sending authentication and encryption certificates for {0} user" },
      { "hia.send.error", "The authentication and encryption certificates has not been sent for the {0} user" },
      { "hia.send.success", "The authentication and encryption certificates has been sent correctly for {0} user" },

      { "hpb.request.send", "Retrieving the public bank keys for {0} user" },
      { "hpb.send.error", "Cannot retrieve the bank public keys for {0} user" },
      { "hpb.send.success", "The bank public keys has been retrieved correctly for the {0} user" },

      { "http.code.error", "Wrong returned HTTP code: {0}" },

      { "ini.request.send", "Sending the signature certificate for user {0}" },
      { "ini.send.error", "The signature certificate cannot be sent for the {0} user" },
      { "ini.send.success", "The signature certificate has been sent correctly for the {0} user" },

      { "init.configuration", "Configuration initialization" },

      { "upload.file.error", "Cannot upload file {0} to the ebics server" },
      { "upload.segment", "Uploading segment number {0}" },

      { "user.already.hia.initialized", "The authentication and encryption certificates has already been sent for the {0} user" },
      { "user.already.initialized", "The signature certificate has already been sent for the {0} user" },
      { "user.create.directories", "Creating necessary directories for {0} user" },
      { "user.create.error", "Cannot create user" },
      { "user.create.info", "Creating new user {0}" },
      { "user.create.success", "The user {0} was created successfully" },
      { "user.load.error", "Cannot load user" },
      { "user.load.info", "Loading user {0}" },
      { "user.load.success", "The user {0} was loaded successfully" },

      { "spr.request.send", "Locking the user {0}" },
      { "spr.send.error", "Error while locking the user {0}" },
      { "spr.send.success", "The user {0} is now locked. Initializations steps should be done again" },

      { "000000", "OK" },
      { "011000", "Positive acknowledgement received" },
      { "011001", "Negative acknowledgement received" },
      { "011101", "Segment number not reached" },
      { "031001", "Unknown order parameters are ignored" },
      { "061001", "Authentication signature error" },
      { "061002", "Message not EBICS-conformant" },
      { "061099", "Internal EBICS error" },
      { "061101", "Synchronisation necessary" },
      { "091002", "Subscriber unknown or subscriber state inadmissible" },
      { "091003", "Subscriber unknown" },
      { "091004", "Subscriber state unknown" },
      { "091005", "Order type inadmissible" },
      { "091006", "Order type not supported" },
      { "091007", "Subscriber possesses no authorisation of signature for the referenced order in the VEU administration" },
      { "091008", "Bank key invalid" },
      { "091009", "Segment size exceeded" },
      { "091010", "XML invalid according to EBICS XML schema" },
      { "091011", "The transmitted HostID is unknown on the bank's side" },
      { "091101", "Transaction ID invalid" },
      { "091102", "Transaction cancelled" },
      { "091103", "Suspected Message replay (wrong time/time zone or nonce error]" },
      { "091104", "Segment number exceeded" },
      { "091112", "Invalid order parameters" },
      { "091113", "Message content semantically not compliant to EBICS" },
      { "091115", "An order with the same order number was already submitted for this customer (duplicate submission)." },
      { "091117", "The bank system does not support the requested order size" },
      { "091118", "Submitted number of segments for upload is too high" },
      { "091119", "Maximum number of parallel transactions per customer is exceeded" },
      { "091120", "The partner ID of the ES file is not identical to the partner ID of the submitter." },
      { "091121", "The specified order attribute is not compatible with the order in the bank system" },
      { "091301", "Verification of the ES has failed In the case of asynchronously implemented orders, the error can occur during preliminary verification" },
      { "091209", "certificate is not valid because it is not yet in effect" },

      { "090005", "No download data available" },

      { "pain.xxx.cfonb160.dct", "Remise de virement domestique France" },
      { "pain.xxx.cfonb160.ddd", "Remise d`avis de prélèvement domestique France"},
      { "pain.xxx.cfonb160.dda", "Remise d`avis de prélèvement accéléré domestique France" },
      { "pain.xxx.cfonb160.dtg", "Remise de télérèglement domestique France" },
      { "pain.xxx.cfonb160.ict", "Remise de virement de trésorerie France (Intra groupe)" },
      { "pain.xxx.payord912.ict", "Remise de virement de trésorerie France (Intra groupe)" },
      { "pain.xxx.cfonb160.dco", "Remise de LCR" },
      { "pain.xxx.cfonb240.bco", "Bon à payer de LCR (réponse au relevé de LCR)" },
      { "pain.xxx.payext912.vct", "Remise de VCOM" },
      { "pain.xxx.payext96a.vct", "Remise de VCOM" },
      { "pain.xxx.vcom400.vct", "Remise de VCOM" },
      { "pain.xxx.cfonb320.xct", "Remise de virement international" },
      { "pain.xxx.cfonb320.dct", "Remise de virement domestique France" },
      { "pain.xxx.cfonb320.rft", "Remise de virement  request for transfer" },
      { "pain.xxx.cfonb240.tch", "Remise de télécollecte de chèque" },
      { "pain.xxx.cfonb160.dvd", "Demande de vérification de domiciliation" },
      { "pain.fin.mt101.dct", "Remise de virement domestique France" },
      { "pain.fin.mt101.mct", "Remise de virement" },
      { "pain.xxx.fff.lch", "Remise de lettre chèque où <FFF> est égale à la longueur des enregistrements" },
      { "pain.xxx.fff.ech", "Remise de chèques émis où <FFF> est égale à la longueur des enregistrements" },
      { "pain.001.001.02.sct", "Remise de virement SEPA" },
      { "pain.001.001.02.xct", "Remise de virement international" },
      { "pain.001.001.02.rft", "Remise de virement request for transfer" },
      { "pain.001.001.02.ict", "Remise de virement de trésorerie (intra groupe)" },
      { "pain.001.001.02.mct", "Remise de virement" },
      { "pain.008.001.01.sdd", "Remise de SDD CORE" },
      { "pain.008.001.01.sbb", "Remise de SDD BtoB" },
      { "camt.xxx.cfonb560.ara", "Accusé de réception applicatif" },
      { "camt.xxx.cfonb120.stm", "Relevé de compte" },
      { "camt.xxx.cfonb120.rep", "Relevé de compte intraday" },
      { "camt.xxx.cfonb240.dri", "Retour d`opération" },
      { "camt.xxx.cfonb240.rct", "Relevé de virement rejeté" },
      { "camt.xxx.cfonb240.rsd", "Relevé de prélèvement rejeté" },
      { "camt.xxx.cfonb240.rtg", "Relevé de télérèglement rejeté" },
      { "camt.xxx.cfonb240.rti", "Relevé de TIP rejeté" },
      { "camt.xxx.cfonb240.rch", "Relevé de chèque impayé" },
      { "camt.xxx.cfonb240.rco", "Relevé de LCR impayé" },
      { "camt.xxx.cfonb240.act", "Relevé de prélèvement reçu" },
      { "camt.xxx.cfonb240.ard", "Relevé de prélèvement reçu" },
      { "camt.xxx.cfonb240.atg", "Relevé de télérèglement reçu" },
      { "camt.xxx.cfonb240.ati", "Relevé de TIP reçu" },
      { "camt.xxx.cfonb240.ach", "Relevé de chèque présenté au paiement" },
      { "camt.xxx.cfonb240.pco", "Relevé de LCR" },
      { "camt.xxx.cfonb240.cai", "Relevé de changement de domiciliation" },
      { "camt.fin.mt940.stm", "Relevé de compte" },
      { "camt.fin.mt942.rep", "Relevé de mouvements previsionels télétransmis" },

      { "pain.002.001.02.ara", "Payment Status Report" },

      { "Letter.bank", "Bank:" },
      { "Letter.date", "Date:" },
      { "Letter.dateFormat", "dd.MM.yyyy" },
      { "Letter.timeFormat", "HH:mm" },
      { "Letter.hostId", "Host ID:" },
      { "Letter.partnerId", "Partner ID:" },
      { "Letter.signature", "Signature:" },
      { "Letter.time", "Time:" },
      { "Letter.userId", "User ID:" },
      { "Letter.username", "User Name:" },
      { "Letter.version", "Version:" },

      { "INILetter.title", "Initialization letter for signature certificate" },
      { "INILetter.version", "A005 Signature" },
      { "INILetter.certificate", "Electronic signature certificate:" },
      { "INILetter.digest", "Signature certificate hash (SHA-256):" },
      { "INILetter.name", "A005Letter" },

      { "HIALetter.x002.title", "Initialization letter for authentication certificate" },
      { "HIALetter.x002.version", "X002 Authentication" },
      { "HIALetter.x002.certificate", "Electronic authentication certificate:" },
      { "HIALetter.x002.digest", "Authentication certificate hash (SHA-256):" },
      { "HIALetter.x002.name", "X002Letter" },

      { "HIALetter.e002.title", "Initialization letter for encryption certificate" },
      { "HIALetter.e002.version", "E002 Encryption" },
      { "HIALetter.e002.certificate", "Electronic encryption certificate:" },
      { "HIALetter.e002.digest", "Encryption certificate hash (SHA-256):" },
      { "HIALetter.e002.name", "E002Letter" }
    };
  }
}

/*
 * Holds the French text table that Messages selects when the culture's language is French. It uses
 * the same key groups as the English table, and each {0} entry is a composite format string taking
 * one argument. Return codes appear in a different order than in the English table, which has no
 * effect because lookups go through the dictionary by key. The order and format identifier
 * descriptions and the letter date and time patterns repeat the English table's values.
 */
namespace Quanotra.Ebics.Core.Text
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Internal static holder, reachable from outside this assembly only through types such as
  /// Messages.
  /// </summary>
  internal static class ResourcesFrCh
  {
    /// <summary>
    /// A duplicate key in this initializer throws during class initialization, and constructing
    /// Messages for a French culture then fails with it. Keys are matched exactly and
    /// case-sensitively. A key missing here gives French users the placeholder even when English
    /// has the text; for example 091115 exists only in the English table, so a French lookup
    /// returns "&lt;No message for 091115&gt;". The letter labels end in " :" with a space before
    /// the colon, unlike the English ones.
    /// </summary>
    public static Dictionary<string, string> Messages = new Dictionary<string, string>
    {
      { "app.cache.clear", "Suppression des fichiers traces non utils" },

      { "app.quit.banks", "Sauvgarde des informations concernant la banque {0}" },
      { "app.quit.error", "Erreur dans la sauvgarde des informations utilisateurs" },
      { "app.quit.partners", "Sauvgarde des informations concernant le partenaire {0}" },
      { "app.quit.users", "Sauvgarde des informations concernant l''utilisateur {0}" },

      { "download.file.error", "Erreur dans le téléchargement du fichier" },

      { "hia.request.send", "Envoi des certificats d''authentification et de cryptage pour l''utilisateur {0}" },
      { "hia.send.error", "Les certificats d''authentification et de cryptage n''ont pas été envoyés pour l''utilisateur {0}" },
      { "hia.send.success", "Les certificats d''authentification et de cryptage ont été envoyés avec succès pour l''utilisateur {0}" },

      { "hpb.request.send", "Récupération des clés publiques de la banque pour l''utilisateur {0}" },
      { "hpb.send.error", "Les clés publiques de la banque ne peuvent pas être récupérées pour l''utilisateur {0}" },
      { "hpb.send.success", "Les clés publiques de la banque ont été récupérées avec succès pour l''utilisateur {0}" },

      { "http.code.error", "Code de retour HTTP erroné: {0}" },

      { "ini.request.send", "Envoie du certificat de signature pour l''utilisateur {0}" },
      { "ini.send.error", "Le certificat de signature ne peut pas être envoyé pour l''utilisateur {0}" },
      { "ini.send.success", "Le certificat de signature a été envoyé avec succès pour l''utilisateur {0}" },

      { "init.configuration", "Initialisation de la configuration" },

      { "upload.file.error", "Le fichier {0} ne peut pas être envoyé au server ebics" },
      { "upload.segment", "Envoie du segment numéro {0}" },

      { "user.already.hia.initialized", "Les certificats d''autentification et de cryptage on été déjà envoyé pour l''utilisateur {0}" },
      { "user.already.initialized", "Le certificate de signature a été déjà envoyé pour l''utilisateur {0}" },
      { "user.create.directories", "Création des répértoires nécessaires pour l''utilisateur {0}" },
      { "user.create.error", "L''utilisateur ne peut pas être crée" },
      { "user.create.info", "Création du nouvel utilisateur {0}" },
      { "user.create.success", "L''utilisateur {0} a été crée avec succès" },
      { "user.load.error", "L''utilisateur ne peut pas être chargé" },
      { "user.load.info", "Chargement de l''utilisateur {0}" },
      { "user.load.success", "L''utilisateur {0} a été chargé avec succès" },

      { "spr.request.send", "Blockage de l''utilisateur {0}" },
      { "spr.send.error", "Erreur dans le bloquage de l''utilisateur {0}" },
      { "spr.send.success", "L''utilisateur {0} est bloqué. Vous devez effectuez les opérations d''initialisations à nouveau." },

      { "011101", "Inférieur au nombre de segments" },
      { "061101", "Synchronisation nécessaire" },
      { "091119", "Nombre maximum de transactions parallèles par client dépassé" },
      { "091118", "Le nombre de segments transféré pour le téléchargement est trop élevé" },
      { "091117", "Le système de la banque ne supporte pas la taille d'ordre demandé" },
      { "091009", "Taille de segment excédée" },
      { "091113", "Contenu du message sémantiquement non conforme à EBICS" },
      { "091008", "Clé bancaire non valide" },
      { "091112", "Paramètres d'ordre non valides" },
      { "091007", "L'utilisateur n'a pas d'autorisation de signature pour l'ordre référencé dans l'administration EU" },
      { "091006", "Type d'ordre non supporté" },
      { "091005", "Type d'ordre inadmissible" },
      { "091004", "Statut de l'utilisateur indadmissible" },
      { "091003", "Utilisateur inconnu" },
      { "091002", "Utilisateur inconnu ou statut de l'utilisateur inadmissible" },
      { "061099", "Erreur EBICS interne" },
      { "011001", "Accusé de réception négatif reçu" },
      { "011000", "Accusé de réception positif reçu" },
      { "061002", "Message non conforme à EBICS" },
      { "061001", "Signature d'authentification incorrecte" },
      { "091121", "L'attribut d'ordre indiqué n'est pas compatible avec l'ordre dans le système de la banque" },
      { "091120", "L'ID partenaire du fichier SE ne correspond pas à l'ID partenaire du remetteur." },
      { "031001", "Des paramètres d'ordre inconnus sont ignorés" },
      { "000000", "OK" },
      { "091010", "XML non valide selon schéma XML EBICS" },
      { "091104", "Nombre de segments excédé" },
      { "091103", "Soupçon de message replay (faux horaire/fuseau horaire ou erreur de nonce)" },
      { "091102", "Transaction annulée" },
      { "091101", "ID transaction non valide" },
      { "091011", "L'ID hôte n'est pas connu de la banque." },
      { "091301", "La Vérification de l'ES a échoué. Dans le cas de commandes asynchrone, l'erreur peut se produire lors de la vérification préliminaire" },
      { "091209", "Le certificat n'est pas valide car il n'est pas encore en vigueur" },

      { "090005", "Aucune donn�e disponible pour téléchargement" },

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

      { "Letter.bank", "Banque :" },
      { "Letter.date", "Date :" },
      { "Letter.dateFormat", "dd.MM.yyyy" },
      { "Letter.timeFormat", "HH:mm" },
      { "Letter.hostId", "ID Hôte :" },
      { "Letter.partnerId", "ID Partenaire :" },
      { "Letter.signature", "Signature :" },
      { "Letter.time", "Heure :" },
      { "Letter.userId", "ID Utilisateur :" },
      { "Letter.username", "Nom Utilisateur :" },
      { "Letter.version", "Version :" },

      { "INILetter.title", "Lettre d'initialisation du certificat de signature" },
      { "INILetter.version", "Signature A005" },
      { "INILetter.certificate", "Certificat de signature électronique :" },
      { "INILetter.digest", "Hash du certificat de signature (SHA-256) :" },
      { "INILetter.name", "LettreA005" },

      { "HIALetter.x002.title", "Lettre d'initialisation du certificat d'authentification" },
      { "HIALetter.x002.version", "Authentification X002" },
      { "HIALetter.x002.certificate", "Certificat d'authentification électronique :" },
      { "HIALetter.x002.digest", "Hash du certificat d'authentification (SHA-256) :" },
      { "HIALetter.x002.name", "LettreX002" },

      { "HIALetter.e002.title", "Lettre d'initialisation du certificat de chiffrement" },
      { "HIALetter.e002.version", "Chiffrement E002" },
      { "HIALetter.e002.certificate", "Certificat de chiffrement électronique :" },
      { "HIALetter.e002.digest", "Hash du certificat de chiffrement (SHA-256) :" },
      { "HIALetter.e002.name", "LettreE002" }
    };
  }
}

namespace Quanotra.Synchro.Exchange
{
    using System.IO;

    /// <summary>
    /// The #BACKUP line of the exchange files: the document and the files saved with it, %1
    /// standing for its base name.
    /// </summary>
    public static class Constants
    {
        public static string FacBackup(string facPath)
        {
            return $"#BACKUP\t {Path.GetFileName(facPath)}|%1.fac|%1.edb\\%1.fc/i|%1.ecf/n|%1.ecf /n|%1.edb\\%1.dbm|%1.edb\\%1.dbn|%1.edb\\%1.dba|%1.edb\\%1.dbc|%1.edb\\%1.dbf|bvrose.png/n|bvr.png/n|bpr-signatures.bmp/n|logo 2/n|logo pour en-tete/n|portrait/n|ddlsv-l.png/n|ddlsv-d.png/n|grand logo pour en-tete/n|logo pour entête/n";
        }

        public static string SalxBackup(string salxPath)
        {
            return $"#BACKUP\t {Path.GetFileName(salxPath)}|%1.salx|%1.ecs/n";
        }
    }
}

/*
 * Command-line entry point whose only task is fetching replies. With "-getallshipmentdata user
 * password folder" it lists waiting shipments, saves each one into the folder, reads its status
 * and confirms receipt. Any other arguments make it do nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Quanotra.PayNetTool
{
    static class Program
    {
        /// <summary>
        /// Shared ISO-8859-1 encoding used for reading, writing and uploading documents.
        /// </summary>
        internal static readonly Encoding IsoEncoding = Encoding.GetEncoding("iso-8859-1");

        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                if (args.Length == 4 && args[0] == "-getallshipmentdata")
                {
                    var user = args[1];
                    var password = args[2];
                    var path = args[3];

                    GetAllShipmentData(user, password, path);
                }
            }
            catch (Exception e)
            {
                Exception ex = e;
                // Logs the whole inner-exception chain to the trace output and adds the SOAP fault
                // detail where present. Nothing is shown to the user.
                while (ex != null)
                {
                    System.Diagnostics.Trace.WriteLine("Exception: " + ex.Message);

                    if (ex is System.Web.Services.Protocols.SoapException sex)
                    {
                        System.Diagnostics.Trace.WriteLine("SOAP Details: " + sex.Detail.InnerText);
                    }

                    ex = ex.InnerException;
                }
            }
        }

        private static void GetAllShipmentData(string user, string password, string path)
        {
            var client = new PayNetClient(null)
            {
                UserName = user,
                Password = password,
            };

            foreach (var shipmentID in client.GetReadyList().ToArray())
            {
                var data = client.Download(shipmentID);

                if (data != null)
                {
                    File.WriteAllBytes(System.IO.Path.Combine(path, $"Paynet-{shipmentID}.Shipment.xml"), data);

                    var xml = XDocument.Parse(IsoEncoding.GetString(data));

                    var status = PayNetManager.GetShipmentStatus(shipmentID, xml);
                    // Receipt is confirmed only after the file is saved and parsed. A reply that
                    // GetShipmentStatus cannot read throws before this point, which ends the loop
                    // and leaves that shipment and the rest unconfirmed.
                    client.ConfirmDownload(shipmentID);
                }
            }
        }
    }
}

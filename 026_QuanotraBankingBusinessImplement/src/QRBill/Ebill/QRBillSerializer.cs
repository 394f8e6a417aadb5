using Newtonsoft.Json;

namespace Quanotra.Ebill.QR
{
    /// <summary>
    /// Reads and writes QR bills as JSON, property names as in QRBill; unknown properties are
    /// ignored.
    /// </summary>
    public class QRBillSerializer
    {
        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore })
                ?? throw new JsonSerializationException("The QR bill json is empty");
        }
    }
}

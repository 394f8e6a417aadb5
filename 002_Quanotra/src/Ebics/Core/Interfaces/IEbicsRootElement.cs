/*
 * An XML document root that can validate itself and serialize to bytes.
 */
using System.Xml.Linq;

namespace Quanotra.Ebics.Core.Interfaces
{
    public interface IEbicsRootElement
    {
        void Validate();
        byte[] ToByteArray();

        XDocument Document
        {
            get;
        }
    }
}

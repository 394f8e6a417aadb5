/*
 * Converts core enum values into the forms the XML layer uses: order attributes map one-to-one
 * onto OrderAttributeType for four supported codes, and order types become their enum names.
 */
using Quanotra.Ebics.Core;

namespace Quanotra.Ebics.V24.Core.Xml
{
    public static class Converter
    {
        public static OrderAttributeType ToOrderAttributeType(OrderAttribute value)
        {
            switch (value)
            {
                case OrderAttribute.DZHNN: return OrderAttributeType.DZHNN;
                case OrderAttribute.OZHNN: return OrderAttributeType.OZHNN;
                case OrderAttribute.UZHNN: return OrderAttributeType.UZHNN;
                case OrderAttribute.DZNNN: return OrderAttributeType.DZNNN;
                // Any other attribute throws NotSupportedException, with a message naming the enum
                // and the value.
                default: throw new System.NotSupportedException(string.Format("{0}.{1} not supported", nameof(OrderAttribute), value));
            }
        }
        public static string ToOrderType(OrderType value)
        {
            // The string is the enum member name, so OrderType.FDL gives "FDL".
            return value.ToString();
        }
    }
}

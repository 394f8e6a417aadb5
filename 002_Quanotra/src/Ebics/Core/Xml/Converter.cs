/*
 * Translates client enum values into the values used when building XML messages. Four order
 * attributes map by name to their XML counterparts, and any other value raises
 * NotSupportedException. Order types become plain strings.
 */
using System;
using Quanotra.Ebics.Core.Defaults;

namespace Quanotra.Ebics.Core.Xml
{
    /// <summary>
    /// Converter
    /// </summary>
    public static class Converter
    {
        public static OrderAttributeType ToOrderAttributeType(OrderAttribute value)
        {
            switch (value)
            {
                case OrderAttribute.DZHNN:
                    return OrderAttributeType.DZHNN;
                
                case OrderAttribute.OZHNN:
                    return OrderAttributeType.OZHNN;
                
                case OrderAttribute.UZHNN:
                    return OrderAttributeType.UZHNN;
                
                case OrderAttribute.DZNNN:
                    return OrderAttributeType.DZNNN;
                
                default:
                    throw new NotSupportedException(string.Format("{0}.{1} not supported", nameof(OrderAttribute), value));
            }
        }

        public static string ToOrderType(OrderType value)
        {
            // Gives the enum member name as is, so OrderType.FDL becomes "FDL".
            return value.ToString();
        }
    }
}

/*
 * Lists the three EBICS versions this code can tell apart.
 */
namespace Quanotra.Banking.Transmission.Implementation.Ebics;

internal enum EbicsVersion
{
    V2_4,
    V2_5,
    V3_0
}

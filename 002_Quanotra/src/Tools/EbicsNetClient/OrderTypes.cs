/*
 * Lists the EBICS order types taken by IEbicsClient.Send and Fetch. Each member is pinned to an
 * explicit value from 0 to 36, so its number stays fixed even if members are reordered.
 */
namespace Quanotra.Tools.EbicsNetClient
{
    /// <summary>
    /// Order types
    /// </summary>
    public enum OrderTypes
    {
        /// <summary>
        /// HIA, HPB and INI also have their own request methods on IEbicsClient.
        /// </summary>
        HIA = 0,
        HAA = 1,
        HKD = 2,
        HPB = 3,
        HPD = 4,
        HTD = 5,
        INI = 6,
        FUL = 7,
        FDL = 8,
        SPR = 9,
        AZV = 10,
        C2C = 11,
        CCC = 12,
        CCT = 13,
        CCU = 14,
        CD1 = 15,
        CDB = 16,
        CDC = 17,
        CDD = 18,
        DTE = 19,
        EUE = 20,
        HAC = 21,
        PTK = 22,
        STA = 23,
        VMK = 24,
        ZDF = 25,
        ZB6 = 26,
        Z01 = 27,
        Z52 = 28,
        Z53 = 29,
        Z54 = 30,
        XKD = 31,
        XE2 = 32,
        XCT = 33,
        XT1 = 34,
        XTC = 35,
        XTD = 36
    }
}

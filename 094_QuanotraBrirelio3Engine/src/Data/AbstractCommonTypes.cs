/*
 * Holds the enumerations used in message data: end receiver types, insurance kinds, cantons, civil
 * statuses and sex. Member order fixes each underlying integer value, so reordering members
 * changes any value stored or compared as a number.
 */
using Quanotra.Brirelio3.ToolBox;
using System;

namespace Quanotra.Brirelio3.Engine.Data
{
    public enum EndReceiverType
    {
        Insurance,
        SwissFederalStatisticalOffice,
        CantonalTaxAdministration
    }

    public enum EndReceiverInsuranceKind
    {
        AHVAVS,
        BVGLPP,
        FAKCAF,
        KTGAMC,
        UVGLAA,
        UVGZLAAC
    }

    public enum Canton
    {
        AG,
        AI,
        AR,
        BE,
        BL,
        BS,
        FR,
        GE,
        GL,
        GR,
        JU,
        LU,
        NE,
        NW,
        OW,
        SG,
        SH,
        SO,
        SZ,
        TG,
        TI,
        UR,
        VD,
        VS,
        ZG,
        ZH,
        EX,
    }

    public enum CivilStatus
    {
        /// <summary>
        /// Unknown comes first, so default(CivilStatus) and any uninitialized field of this type
        /// read as Unknown.
        /// </summary>
        Unknown,
        Single,
        Married,
        Widowed,
        Divorced,
        Separated,
        RegisteredPartnership,
        PartnershipDissolvedByLaw,
        PartnershipDissolvedByDeath,
        PartnershipDissolvedByDeclarationOfLost
    }

    public enum Sex
    {
        F,
        M,
    }
}

/*
 * Maps a format version to the shared default IsoInformation of that version.
 */
using System;

namespace Quanotra.Pay.SixIbanTool
{
    internal static class IsoInformationExtensions
    {
        /// <summary>
        /// Returns the same static instance on every call, never a new one. Versions outside 1 to 5
        /// throw ArgumentException.
        /// </summary>
        public static IsoInformation DefaultIsoInformation(this int formatVersion)
        {
            return formatVersion switch
            {
                1 => IsoInformationV1.DefaultInformation,
                2 => IsoInformationV2.DefaultInformation,
                3 => IsoInformationV3.DefaultInformation,
                4 => IsoInformationV4.DefaultInformation,
                5 => IsoInformationV5.DefaultInformation,
                _ => throw new ArgumentException("Unexpected format version " + formatVersion),
            };
        }
    }
}

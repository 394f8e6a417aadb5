/*
 * Recognizes file formats from the file name alone, through one anchored, case-sensitive regular
 * expression per FileFormats member. File contents are never read.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.Business.Format
{
    public static class FormatExtensions
    {
        public static bool IsOfType( this IFile file, FileFormats format )
        {
            // Every defined FileFormats member has an entry, so the lookup finds one. All XML
            // formats share one pattern, so "a.xml" counts as Pain001, Pain008, Camt053 and every
            // other XML format alike.
            return FileNamePatterns[format].Match(file.FileName).Success;
        }

        public static bool IsSupported( this IFile file )
        {
            // True as soon as any of the patterns matches.
            return FileNamePatterns.Where(pattern => file.IsOfType(pattern.Key)).Any();
        }

        private static Regex ConstructFilePatternRegex(string extensions, bool old = false)
        {
            // With old set, an optional trailing .old or .OLD is allowed: "s.XML.old" matches
            // Camt053 but not Pain001. Extensions must be all lower or all upper case, so "s.Xml"
            // matches nothing.
            string part = (old ? "(\\.(old|OLD))?" : "");
            return new Regex(string.Format(CultureInfo.InvariantCulture, "^.+\\.({0}){1}$", extensions, part));
        }

        private static Dictionary<FileFormats, Regex> FileNamePatterns = new Dictionary<FileFormats, Regex>()
        {
            { FileFormats.Pain002, ConstructFilePatternRegex("xml|XML") },
            { FileFormats.Pain008, ConstructFilePatternRegex("xml|XML") },
            { FileFormats.Camt052, ConstructFilePatternRegex("xml|XML", old: true) },
            { FileFormats.Camt053, ConstructFilePatternRegex("xml|XML", old: true) },
            { FileFormats.Pain001, ConstructFilePatternRegex("xml|XML") },
            { FileFormats.Camt054, ConstructFilePatternRegex("xml|XML", old: true) },
            { FileFormats.Tiff, ConstructFilePatternRegex("tiff|TIFF") },
            { FileFormats.V11, ConstructFilePatternRegex("v11|bvr|esr|V11|BVR|ESR", old: true) },
            { FileFormats.TarGz, ConstructFilePatternRegex("tar\\.gz|TAR\\.GZ") },
            { FileFormats.Zip, ConstructFilePatternRegex("zip|ZIP") },
            { FileFormats.Crp, ConstructFilePatternRegex("crp|CRP") },
        };
    }
}

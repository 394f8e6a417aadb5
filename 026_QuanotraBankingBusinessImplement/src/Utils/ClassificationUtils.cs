/*
 * Extension helpers for file lookup. ExtractDefinition picks the payment file definition whose
 * Identification equals a given id, and OfFormat lists the files in a classification whose format
 * matches, optionally also matching a version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Implementation.Format;
using Quanotra.Banking.Model;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    internal static class ClassificationUtils
    {
        public static IPaymentFileDefinition? ExtractDefinition(
            this IEnumerable<IPaymentFileDefinition> definitions,
            string paymentFileId)
        {
            if (paymentFileId == null)
            {
                return null;
            }
            
            try
            {
                // Single throws when there are no matches and when there are several, so a
                // duplicated id also yields null.
                return definitions.Single(definition => definition.Identification == paymentFileId);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static IEnumerable<IFile> OfFormat(this IFileClassification classification, FileFormats format, string? version = null)
        {
            // The cast throws if the classification is not a FileClassification. A null version
            // matches every version, and ToList evaluates the result immediately.
            return ((FileClassification) classification)
                .SupportedBusinessFiles
                .Where(f => version != null
                    ? f.Format == format && f.Version == version
                    : f.Format == format)
                .Select(f => f.File)
                .ToList();
        }
    }
}

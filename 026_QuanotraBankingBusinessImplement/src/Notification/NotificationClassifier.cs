/*
 * Sorts incoming files into business files, each tagged with a camt format and version, and other
 * files, kept only by name. Each input is first expanded with UnarchiveSafe, so an archive
 * contributes its contents. A file typed as camt.054, camt.053 or camt.052 is tried against four
 * serializers in a fixed order: camt.054 v4, camt.054 v2, camt.053 v4, camt.052 v4. The first
 * serializer that accepts the file decides its tag. The result bundles both lists with the payment
 * file definitions, which are passed through untouched.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Format;
using Quanotra.Banking.Business.Implementation.Format;
using Quanotra.Banking.Business.Implementation.Resources.Camt052.V4;
using Quanotra.Banking.Business.Implementation.Resources.Camt053.V4;
using Quanotra.Banking.Business.Implementation.Resources.Camt054.V2;
using Quanotra.Banking.Business.Implementation.Resources.Camt054.V4;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Notification;
using Quanotra.Banking.Model.Payment;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Banking.Business.Implementation.Notification
{
    internal class NotificationClassifier : INotificationClassifier
    {
        #region - INotificationClassifier Members -

        public IFileClassification Classify(IUserConfig config, IEnumerable<IFile> files, IEnumerable<IPaymentFileDefinition> definitions)
        {
            var businessFiles = new List<BusinessFile>();
            var otherFiles = new List<string>();

            // Each input may yield several files, since archives are expanded here. The loop sees
            // the expanded entries in the order SelectMany produces them.
            foreach (var file in files.SelectMany(f => f.UnarchiveSafe()))
            {
                // The type check only decides whether a file is probed at all. The tag comes from
                // the serializer test, so a file typed camt.052 is tagged camt.054 if that
                // serializer accepts it.
                if (file.IsOfType(FileFormats.Camt054) || file.IsOfType(FileFormats.Camt053) || file.IsOfType(FileFormats.Camt052))
                {
                    // The order of the tests matters. A file that both the v4 and v2 camt.054
                    // serializers can read is tagged v4, because v4 is tested first.
                    if (XmlSerializers.Instance.Camt054v4.CanDeserializeXmlFile(file))
                    {
                        businessFiles.Add(new BusinessFile(file, FileFormats.Camt054, "4"));
                    }
                    else
                    {
                        // The version strings "4" and "2" must match the ones NotificationParser
                        // passes to OfFormat, or the tagged files are never parsed.
                        if (XmlSerializers.Instance.Camt054v2.CanDeserializeXmlFile(file))
                        {
                            businessFiles.Add(new BusinessFile(file, FileFormats.Camt054, "2"));
                        }
                        else
                        {
                            if (XmlSerializers.Instance.Camt053v4.CanDeserializeXmlFile(file))
                            {
                                // The format tag follows the content: Camt053 for camt.53 and Camt052
                                // for camt.52, whatever the file's own extension said.
                                businessFiles.Add(new BusinessFile(file, FileFormats.Camt053, "4"));
                            }
                            else
                            {
                                if (XmlSerializers.Instance.Camt052v4.CanDeserializeXmlFile(file))
                                {
                                    businessFiles.Add(new BusinessFile(file, FileFormats.Camt052, "4"));
                                }
                                else
                                {
                                    // A camt-typed file that no serializer accepts is recorded by
                                    // name only, exactly like a file of any other type. Its
                                    // content is not kept.
                                    otherFiles.Add(file.FileName);
                                }
                            }
                        }
                    }
                }
                else
                {
                    otherFiles.Add(file.FileName);
                }
            }

            // NotificationParser reads the definitions back by casting its input to
            // FileClassification, so it depends on this concrete type.
            return new FileClassification(businessFiles, otherFiles, definitions);
        }

        #endregion
    }
}

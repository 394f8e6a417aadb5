/*
 * Writer for tax-at-source results. Its Write adds nothing to the base, so the file holds only the
 * id section, opened for overwrite in Windows-1252 like every integration writer.
 */
using Quanotra.Brirelio.Engine.Data;
using Quanotra.Brirelio.Model;
using System.IO;

namespace Quanotra.Brirelio.Engine
{
    sealed class TaxAtSourceIntegrationFileWriter : IntegrationFileWriter<TaxAtSourceSalaryResultSuccess>
    {
        #region Constructor

        public TaxAtSourceIntegrationFileWriter(FileInfo outputFile, string id, TaxAtSourceSalaryResultSuccess results)
            : base(outputFile, id, results)
        {
        }

        #endregion

        #region Public methods

        public override void Write()
        {
            base.Write();
        }

        #endregion
    }
}

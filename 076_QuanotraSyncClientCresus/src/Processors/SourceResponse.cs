/*
 * Pairs a SharedInfo with a string-to-string map, both set once in the constructor and exposed
 * read-only through IProcessorResponse.
 */
using System;
using System.Collections.Generic;
using Quanotra.Mandate.Model.Structure;

namespace Quanotra.Sync.Client.Cresus.Processors
{
    public class SourceResponse : IProcessorResponse
    {
        #region Constructors

        public SourceResponse(SharedInfo shared, Dictionary<String, String> items)
        {
            this.Shared = shared;
            this.Items  = items;
        }

        #endregion

        #region Public Properties

        public SharedInfo Shared
        {
            get;
        }

        public Dictionary<String, String> Items
        {
            get;
        }

        #endregion
    }
}

using Quanotra.Banking.Model.Save;
using Quanotra.Banking.Model.Save.Factories;

namespace Quanotra.Banking.Model.Implementation.Save.Factories
{
    internal class SaveContentFactory : ISaveContentFactory
    {
        /// <summary>
        /// The default content covers the events, which hold the payments and statements.
        /// </summary>
        public ISaveContent CreateDefault()
        {
            return new SaveContent(SaveContentKind.Events);
        }
    }
}

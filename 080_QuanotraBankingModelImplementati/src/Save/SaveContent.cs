/*
 * Mutable set of SaveContentKind values that the constructor seeds and WithKind and WithoutKind
 * change one kind at a time.
 */
using System.Collections.Generic;
using Quanotra.Banking.Model.Save;

namespace Quanotra.Banking.Model.Implementation.Save
{
    internal class SaveContent : ISaveContent
    {
        /// <summary>
        /// Duplicates collapse: new SaveContent(Events, Events) holds one element, and no arguments
        /// give an empty set.
        /// </summary>
        public SaveContent(params SaveContentKind[] kinds)
        {
            Content = new HashSet<SaveContentKind>(kinds);
        }

        public void WithKind(SaveContentKind kind)
        {
            if (!Content.Contains(kind))
            {
                Content.Add(kind);
            }
        }

        public void WithoutKind(SaveContentKind kind)
        {
            if (Content.Contains(kind))
            {
                Content.Remove(kind);
            }
        }

        public ISet<SaveContentKind> Content { get; }
    }
}

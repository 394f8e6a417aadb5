/*
 * A set of save content kinds, changed through the void methods WithKind and WithoutKind.
 */
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Save
{
    public interface ISaveContent
    {
        ISet<SaveContentKind> Content { get; }

        void WithKind(SaveContentKind kind);

        void WithoutKind(SaveContentKind kind);
    }
}

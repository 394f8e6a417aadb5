/*
 * Groups several disposables behind one IDisposable and forwards its Dispose call to the
 * collection captured at construction.
 */
using System;
using System.Collections.Generic;

namespace Quanotra
{
    public class CompositeDisposable : IDisposable
    {
        private readonly IDisposable[] disposables;

        public CompositeDisposable(IEnumerable<IDisposable> disposables)
        {
            this.disposables = disposables.ToArraySlim ();
        }

        public void Dispose()
        {
            // No disposed flag is kept, so calling Dispose again repeats the calls on the members.
            this.disposables.Do (x => x.Dispose ());
        }
    }
}

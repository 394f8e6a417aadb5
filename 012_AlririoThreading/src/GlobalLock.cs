/*
 * Holds a named machine-wide mutex from construction until disposal; the constructor blocks until
 * the mutex is acquired.
 */
using System;
using System.Reactive.Disposables;

namespace Alririo.Threading {
    public class GlobalLock : IDisposable {
        private readonly CompositeDisposable disposable;

        public GlobalLock (string name)
        {
            var mutex = new GlobalMutex (name, out _);
            // Added in this order so release runs before dispose.
            this.disposable = new CompositeDisposable (mutex.Lock(), mutex);
        }

        public void Dispose () => this.disposable.Dispose ();
    }
}

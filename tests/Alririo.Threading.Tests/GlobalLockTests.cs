/*
 * Checks that a named lock held by one thread makes a second thread's lock wait until the first is
 * disposed; a fresh Guid in the name keeps runs apart.
 */
using System;
using System.Threading;
using Xunit;

namespace Alririo.Threading.Tests
{
    public class GlobalLockTests
    {
        [Fact]
        public void SecondLockWaitsForTheFirst()
        {
            var name = "alririo-test/" + Guid.NewGuid().ToString("N");
            var locked = false;
            // Plain threads: a mutex is owned by its thread, and its owner may take it again.
            var probe = new Thread(() => { using (var mutex = new GlobalMutex(name, out _)) locked = mutex.IsLocked(); });
            var second = new Thread(() => new GlobalLock(name).Dispose());
            using (new GlobalLock(name))
            {
                probe.Start();
                probe.Join();
                // Seen from another thread, the held lock reports itself as locked.
                Assert.True(locked);

                second.Start();
                // The second thread is still blocked after 300 ms.
                Assert.False(second.Join(300));
            }
            // Once the first lock is disposed, the second is taken and released within 5 s.
            Assert.True(second.Join(5000));
        }
    }
}

// Example for 012 Alririo.Threading (nothing in the program calls it): a machine-wide named lock.
// Run it twice at once with the same name: the second run waits until the first one releases the lock.
using Alririo.Threading;

var name = args.Length > 0 ? args[0] : "quanotra-example";
var seconds = args.Length > 1 ? int.Parse(args[1]) : 3;

using (var probe = new GlobalMutex(name, out _))
{
    Console.WriteLine($"{name} locked by another process: {probe.IsLocked()}");
}

using (new GlobalLock(name))
{
    Console.WriteLine($"{DateTime.Now:T} lock taken, held for {seconds} s");
    Thread.Sleep(TimeSpan.FromSeconds(seconds));
}
Console.WriteLine($"{DateTime.Now:T} lock released");

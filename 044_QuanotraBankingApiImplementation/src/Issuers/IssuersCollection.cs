/*
 * Holds the issuers by identification and creates one the first time a command names an unknown
 * issuer, then feeds the command to it. GetIssuers lets observers follow issuers as they are added
 * until the collection is cleared. Dispose disposes every issuer and then clears the collection,
 * which also ends those observers' sequences.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Implementation;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Crypto;

namespace Quanotra.Banking.Api.Implementation.Issuers
{
  internal class IssuersCollection : ObservableCollection<Issuer>, IDisposable
  {
    public IssuersCollection(Urls urls, bool shared, ISecurityInfo securityInfo)
    {
      this.Urls = urls;
      this.Shared = shared;
      this.SecurityInfo = securityInfo;
    }

    public Urls Urls { get; }

    /// <summary>
    /// Errors from lookup, creation or feeding are written to the crash log and not rethrown, so
    /// the returned task does not fault.
    /// </summary>
    public async Task SendCommand(ICommand command)
    {
      try
      {
        var issuer = this.GetOrAdd(command.UserConfig);

        await issuer.Feed(command);

        InterfaceProvider.Provide<Storage.Log.ILogger>().WriteGlobal("Feeded command {0} ({1}) to issuer {2}", command.Type, command.Identification, command.UserConfig?.Issuer);
      }
      catch (Exception e)
      {
        InterfaceProvider.Provide<Storage.Log.ILogger>().WriteCrash(e, "Error during command feeding");
      }
    }

    /// <summary>
    /// Emits only issuers added after subscription. A Reset, which ClearItems raises, fails the
    /// TakeWhile check and completes the sequence.
    /// </summary>
    public IObservable<Issuer> GetIssuers()
    {
      return Observable.FromEventPattern<
          System.Collections.Specialized.NotifyCollectionChangedEventHandler,
          System.Collections.Specialized.NotifyCollectionChangedEventArgs >(
            handler => this.CollectionChanged += handler,
            handler => this.CollectionChanged -= handler)
        .Where(change =>
          change.EventArgs.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add ||
          change.EventArgs.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
        .TakeWhile(change =>
          change.EventArgs.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
        .SelectMany(change => change.EventArgs.NewItems.OfType<Issuer>().ToObservable());
    }

    public void Dispose()
    {
      try
      {
        // A copy is iterated so the loop does not depend on later changes to the collection, and
        // one issuer failing to dispose does not stop the others.
        foreach (var issuer in this.Items.ToList())
        {
          try
          {
            issuer.Dispose();
          }
          catch (Exception e)
          {
            InterfaceProvider.Provide<Storage.Log.ILogger>().WriteCrash(e, "Could not remove issuer {0}", issuer.Identification);
          }
        }

        // Clearing raises a Reset event, which completes every GetIssuers subscription.
        this.ClearItems();
      }
      catch (Exception e)
      {
        InterfaceProvider.Provide<Storage.Log.ILogger>().WriteCrash(e, "Could not dispose issuers collection");
      }
    }

    private Issuer GetOrAdd(Base.Config.IUserConfig config)
    {
      var issuer = this.Get(config.Issuer);

      if (issuer == null)
      {
        issuer = new Issuer(config.Issuer, this.Urls, this.Shared, this.SecurityInfo);
        this.Add(issuer);
      }

      return issuer;
    }

    public Issuer Get(string issuer)
    {
      // Returns null when no issuer has this identification and throws when more than one has it.
      return this.Where(element => element.Identification == issuer).SingleOrDefault();
    }

    private readonly bool Shared;
    private readonly ISecurityInfo SecurityInfo;
  }
}

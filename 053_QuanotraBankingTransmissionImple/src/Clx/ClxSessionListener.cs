using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Implementation.Login;
using Quanotra.Passport.Client;
using System;
using System.Diagnostics;
using System.Threading.Tasks;


namespace Quanotra.Banking.Transmission.Implementation.Clx;

/// <summary>
/// Waits in the background for the authorization code sent back after the authorize request.
/// </summary>
internal class ClxSessionListener
        : SessionListener, Quanotra.Banking.Transmission.Login.ISessionListener
{
    /// <summary>
    /// Stays null until a notification arrives; null also when listening fails or is cancelled.
    /// </summary>
    private string? code = null;

    public ClxSessionListener(ClxLoginListener listener)
        : base(ContractType.Clx)
    {
        Listener = listener;
        // Started without awaiting so construction returns at once; callers poll GetCode instead.
        Task.Run(async () =>
        {
            // This functionality is specifically made to be launched in the background, to be able
            // to wait here for the code to arrive, and after sending the authorize request, retrieve
            // the code kept in memory by this class.

            try
            {
                await Listener.StartAsync();
                var notification = await Listener.GetNotificationAsync();
                this.code = notification?.Code;
            }
            catch (TaskCanceledException)
            {
                // The listening task was cancelled, no need to do anything
            }
            catch (Exception ex)
            {
                // Failures are only traced, so the code simply stays null.
                Trace.WriteLine("Error listening for Clx session");
                Trace.WriteLine(ex.GetFullMessage());
            }
        });
    }

    public ClxLoginListener Listener { get; }

    /// <summary>
    /// Returns null while no code has arrived yet.
    /// </summary>
    public string? GetCode() => code;

    public override Task DisposeAsync()
    {
        try
        {
            // Exceptions thrown synchronously by the dispose call are caught below; faults inside
            // the returned task are not.
            return Listener.DisposeAsync().AsTask();
        }
        catch (Exception ex)
        {
            Console.WriteLine("error during listener disposing");
            Console.WriteLine(ex.GetFullMessage());
            return Task.FromResult(false);
        }
    }
}

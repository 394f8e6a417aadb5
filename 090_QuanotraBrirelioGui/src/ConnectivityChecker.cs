using System;
using System.Windows.Forms;
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Engine.Check;
using Quanotra.Brirelio.Gui.Forms;

namespace Quanotra.Brirelio.Gui
{
	/// <summary>
	/// Pings the distributor for each version the cases use. When a ping fails, its result is
	/// shown and the user chooses to go on offline (OK) or to stop (Cancel).
	/// </summary>
	public static class ConnectivityChecker
	{
		public static ConnectivityStatus Execute(IWin32Window owner, BrirelioCaseManager manager)
		{
			foreach (var version in manager.Versions)
			{
				var ping = PingCheck.Create (manager.EngineFactory.CreateEngine (version));

				WaitForm.ExecuteAsynchronously (owner, WaitFormOperation.Uploading, new Action (ping.Execute));

				if (ping.ErrorOccured || !ping.IsSuccess)
				{
					ErrorManager.LogFailedCheck (manager, ping);

					using (var form = new PingCheckForm (manager, ping))
					{
						return form.ShowDialog (owner) == DialogResult.Cancel ? ConnectivityStatus.Canceled : ConnectivityStatus.Offline;
					}
				}
			}

			return ConnectivityStatus.Online;
		}
	}
}

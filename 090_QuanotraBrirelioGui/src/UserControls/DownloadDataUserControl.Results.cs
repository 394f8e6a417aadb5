/*
 * Takes the receiver's info and warning notifications out of an engine salary result, and gives
 * empty sequences when the result carries none.
 */
using System.Collections.Generic;
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Gui.UserControls
{
	public partial class DownloadDataUserControl
	{
		/// <summary>
		/// The end receiver's own notifications: those of the receiver result that the salary
		/// result carries.
		/// </summary>
		private IEnumerable<INotification> GetResultInformations(Quanotra.Brirelio.Engine.Data.SalaryResult result)
		{
			var receiver = DownloadDataUserControl.GetReceiverResult (result);
			return receiver == null ? (IEnumerable<INotification>) new INotification[0] : receiver.Info;
		}

		private IEnumerable<INotification> GetResultWarnings(Quanotra.Brirelio.Engine.Data.SalaryResult result)
		{
			var receiver = DownloadDataUserControl.GetReceiverResult (result);
			return receiver == null ? (IEnumerable<INotification>) new INotification[0] : receiver.Warning;
		}

		private static IReceiverSalaryResult GetReceiverResult(Quanotra.Brirelio.Engine.Data.SalaryResult result)
		{
			// The engine result's Notifications must be the model's SalaryResult. Any other type,
			// or a null Value, yields null here and so empty notifications.
			var model = result.Notifications as Quanotra.Brirelio.Model.SalaryResult;
			return model == null ? null : model.Value;
		}
	}
}

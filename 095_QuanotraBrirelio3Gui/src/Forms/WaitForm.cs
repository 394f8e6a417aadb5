/*
 * Shows a modal wait dialog with a marquee progress bar while a caller's action runs on a worker
 * thread, then closes the dialog and rethrows any failure on the calling thread. The worker blocks
 * on an event that the dialog's Shown handler sets, so the close request is only sent once the
 * dialog is on screen.
 */
using Quanotra.Brirelio3.Gui.Resources;
using Quanotra.Brirelio3.ToolBox;
using System;
using System.Threading;
using System.Windows.Forms;

namespace Quanotra.Brirelio3.Gui.Forms
{
		public partial class WaitForm : Form
		{
				public WaitForm(WaitFormOperation operation)
				{
						this.InitializeComponent();

						if (Tools.IsMono())
						{
								ClientSize = ClientSize; // nécessaire pour mono.
						}

						this.Setup(operation);
				}

				private void Setup(WaitFormOperation operation)
				{
						string text = Texts.PleaseWait + " ";
						WaitFormOperation waitFormOperation = operation;
						// The operation picks the text after the "please wait" prefix, and a value
						// matching no branch leaves only the prefix.
						if (waitFormOperation != WaitFormOperation.Downloading)
						{
								if (waitFormOperation != WaitFormOperation.Processing)
								{
										if (waitFormOperation == WaitFormOperation.Uploading)
										{
												text += Texts.SendingData;
										}
								}
								else
								{
										text += Texts.ProcessingData;
								}
						}
						else
						{
								text += Texts.ReceivingData;
						}
						this.textBoxMessage.Text = text;
				}

				internal static void ExecuteAsynchronously(IWin32Window owner, WaitFormOperation operation, Action action)
				{
						Exception thrownException = null;
						using (WaitForm waitForm = new WaitForm(operation))
						{
								AutoResetEvent signal = new AutoResetEvent(false);
								Thread thread = new Thread(delegate()
								{
										try
										{
												action();
										}
										catch (Exception exception)
										{
												thrownException = exception;
										}
										finally
										{
												// Waits for Shown, because Invoke needs the dialog's
												// window handle and a close sent before ShowDialog
												// has started would not end the dialog.
												signal.WaitOne();
												waitForm.Invoke(new Action(delegate
												{
														waitForm.Close();
												}));
										}
								});
								waitForm.Shown += delegate(object s, EventArgs e)
								{
										signal.Set();
								};
								thread.Start();
								waitForm.ShowDialog(owner);
								// Joining makes sure the worker has finished, and its write to
								// thrownException is seen, before the dialog is disposed and the
								// exception is checked.
								thread.Join();
						}
						if (thrownException != null)
						{
								// The failure is wrapped with the same message and the original
								// kept as the inner exception.
								throw new ApplicationException(thrownException.Message, thrownException);
						}
				}
		}
}

/*
 * Runs AppEngine.Execute on a background thread while a WaitForm is shown on the UI thread.
 * ExecuteProgram starts the thread from the form's Load event. When Execute returns, the thread
 * marshals form.Close onto the UI thread and Application.Run returns; the caller then joins the
 * thread and reads Success.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Quanotra.YellowTool
{
    public class AppLauncher
    {
        private AppLauncher(string[] args, Form form)
        {
            this.args = args;
            this.form = form;
        }

        public bool Success
        {
            get
            {
                return this.success;
            }
        }

        public Thread Thread
        {
            get
            {
                return this.thread;
            }
            set
            {
                this.thread = value;
            }
        }

        /// <summary>
        /// action runs after Execute both on success and after a caught SystemException has been
        /// logged, and success records which case happened.
        /// </summary>
        public void ExecuteAndAction (Action action)
        {
            try
            {
                AppEngine.Execute (this.args, this.form as Dialogs.WaitForm);
                this.success = true;
            }
            catch (SystemException e)
            {
                Program.Log.WriteLine (e.Message);
                Program.Log.WriteLine (e.StackTrace);
                Program.Log.WriteLine (e.ToString ());
                this.success = false;
            }

            action ();
        }

        public static void ExecuteProgram(string[] args)
        {
            Application.EnableVisualStyles ();

            Dialogs.WaitForm form = new Dialogs.WaitForm ();

            AppLauncher bp = new AppLauncher (args, form);

            Action close = () => form.Close ();
            
            // Close goes through form.Invoke because a form may only be closed from the thread
            // that owns it.
            bp.Thread = new Thread (() => bp.ExecuteAndAction (() => form.Invoke (close)));
            bp.Thread.Name = "BackgroundProcess";
            // Starting on Load ensures the form's handle exists before the worker calls
            // form.Invoke or sets Message.
            form.Load += (sender, e) => bp.Thread.Start ();

            Application.Run (form);

            // At this point, the form was closed by the ExecuteAndAction routine
            bp.Thread.Join ();

            if (!bp.Success)
            {
                Program.Log.WriteLine ("Execution failed.");
            }
        }

        private readonly string[] args;
        private readonly Form form;
        private bool success;
        private Thread thread;
    }
}

using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Gui
{
	/// <summary>
	/// The <c>Util</c> class contains useful static methods
	/// </summary>
	public static class Util
	{
		/// <summary>
		/// Design mode is decided once per process from the lower-cased process name, compared
		/// exactly against this list of host names.
		/// </summary>
		static Util()
		{
			var proccessInDesignerList = new List<string>() { "devenv", "vcsexpress", "vbexpress", "vcexpress", "sharpdevelop" };

			using (var currentProcess = Process.GetCurrentProcess())
			{
				var currentProcessName = currentProcess.ProcessName.ToLower ();

				// A process whose name is not in the list counts as not in design mode, even when
				// hosted by another designer.
				designMode = proccessInDesignerList.Contains (currentProcessName);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the current process is running inside 
		///  a design environment such as VisualStudio or SharpDevelop.
		/// </summary>
		/// <value><c>true</c> if in design mode; otherwise, <c>false</c>.</value>
		public static bool InDesignMode
		{
			get
			{
				return Util.designMode;
			}
		}


		private static readonly bool designMode;
	}
}

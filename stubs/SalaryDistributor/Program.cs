// Stand-in for the distributor's SOAP SalaryDeclarationService: a local HTTP service on 127.0.0.1.
using System;
using System.Linq;

namespace SalaryDistributor
{
	public static class Program
	{
		/// <summary>
		/// SalaryDistributor.exe [-port=8455]: serves until Enter is pressed or the process ends.
		/// </summary>
		public static void Main(string[] args)
		{
			var portArgument = args.FirstOrDefault (a => a.StartsWith ("-port="));
			var port = portArgument == null ? Distributor.DefaultPort : int.Parse (portArgument.Substring (6));

			using (var distributor = new Distributor (port))
			{
				Console.WriteLine ("Salary distributor stand-in listening on {0}", distributor.BaseUri);
				if (Console.In.ReadLine () == null)
				{
					System.Threading.Thread.Sleep (System.Threading.Timeout.Infinite);
				}
			}
		}
	}
}

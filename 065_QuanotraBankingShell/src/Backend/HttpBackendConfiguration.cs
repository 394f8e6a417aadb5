/*
 * Sets up ASP.NET Core routing for the shell's HTTP backend, mapping relative routes from
 * HttpServerConfigManager to handlers in HttpBackendModule.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace Quanotra.Banking.Shell.Backend
{
    internal class HttpBackendConfiguration
    {
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddRouting();
        }

        public void Configure(IApplicationBuilder app)
        {
			IRouter router = null;
			// Any protocol other than Http exposes only GET logs. Http adds POST and PUT for
			// shutdown, exec, query, abortQuery and simulateCommunicationProblem, plus GET echo,
			// logs and quit.
			switch (ProgramOptions.Instance.CommunicationProtocol)
			{
				default:
					router = new RouteBuilder(app)
						.MapGet(this.Route("logs"), HttpBackendModule.Logs)
						.Build();
					break;

				case CommunicationProtocol.Http:
					router = new RouteBuilder(app)
						.MapPost(this.Route("shutdown"), HttpBackendModule.Shutdown)
						.MapPost(this.Route("exec"), HttpBackendModule.ExecCommand)
						.MapPost(this.Route("query"), HttpBackendModule.ExecQuery)
						.MapPost(this.Route("abortQuery"), HttpBackendModule.AbortQuery)
						.MapPost(this.Route("simulateCommunicationProblem"), HttpBackendModule.SimulateCommunicationProblem)
						.MapPut(this.Route("shutdown"), HttpBackendModule.Shutdown)
						.MapPut(this.Route("exec"), HttpBackendModule.ExecCommand)
						.MapPut(this.Route("query"), HttpBackendModule.ExecQuery)
						.MapPut(this.Route("abortQuery"), HttpBackendModule.AbortQuery)
						.MapPut(this.Route("simulateCommunicationProblem"), HttpBackendModule.SimulateCommunicationProblem)
						.MapGet(this.Route("echo"), HttpBackendModule.Echo)
						.MapGet(this.Route("logs"), HttpBackendModule.Logs)
						.MapGet(this.Route("quit"), HttpBackendModule.Quit)
						.Build();
					break;
			}

			// Every branch builds a router, so it is never null when passed to UseRouter.
			app.UseRouter(router);
        }


		/// <summary>
		/// TrimStart drops every leading slash, so a relative route returned as "/exec" is mapped
		/// as "exec". The version flag is passed through unchanged.
		/// </summary>
		private string Route(string verb, bool version = true)
		{
			return HttpServerConfigManager.Instance.GetRelativeRoute(verb, version).TrimStart('/');
		}
	}
}

/*
 * Sets up ASP.NET Core routing for the backend. Each configurable verb maps to a BackendModule
 * request delegate under both PUT and POST, and echo, logs and quit map under GET. Announce is
 * routed without the version segment. Every path is built from the static Config, which must be
 * assigned before Configure runs.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace Quanotra.Banking.Shell.Backend
{
    class BackendConfiguration
    {
        /// <summary>
        /// Shared static settings read by every Route call, so they must be assigned before the web
        /// host invokes Configure.
        /// </summary>
        public static Shell.Config.ServerConfig Config;

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddRouting();
        }

        public void Configure(IApplicationBuilder app)
        {
            var routeBuilder = new RouteBuilder(app)
                .MapPut(this.Route("announce", false), BackendModule.Announce)

                .MapPut(this.Route(Config.PingVerb), BackendModule.Ping)
                .MapPut(this.Route(Config.ShutdownVerb), BackendModule.Shutdown)
                .MapPut(this.Route(Config.ExecVerb), BackendModule.ExecCommand)
                .MapPut(this.Route(Config.QueryVerb), BackendModule.ExecQuery)
                .MapPut(this.Route(Config.QueryAbortVerb), BackendModule.AbortQuery)

                .MapPost(this.Route("announce", false), BackendModule.Announce)

                .MapPost(this.Route(Config.PingVerb), BackendModule.Ping)
                .MapPost(this.Route(Config.ShutdownVerb), BackendModule.Shutdown)
                .MapPost(this.Route(Config.ExecVerb), BackendModule.ExecCommand)
                .MapPost(this.Route(Config.QueryVerb), BackendModule.ExecQuery)
                .MapPost(this.Route(Config.QueryAbortVerb), BackendModule.AbortQuery)

                .MapGet(this.Route("echo"), BackendModule.Echo)
                .MapGet(this.Route("logs"), BackendModule.Logs)
                .MapGet(this.Route("quit"), BackendModule.Quit);
            // Build freezes the table after all mappings are added, and UseRouter then hands every
            // request to it.
            var routes = routeBuilder.Build();

            app.UseRouter(routes);
        }

        /// <summary>
        /// The leading slash is trimmed so the route template is relative. For example, "echo" with
        /// version true becomes "/banking/v{api}/echo" and is then trimmed to
        /// "banking/v{api}/echo".
        /// </summary>
        private string Route(string verb, bool version = true)
        {
            return BackendConfiguration.Config
                .GetRelativeRoute(verb, version)
                .TrimStart('/');
        }
    }
}

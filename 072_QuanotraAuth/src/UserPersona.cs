/*
 * A persona: an Id plus claims, with a resource scope derived once from those claims in the
 * constructor and returned by GetResourceScope. GetMigrationStrategy resolves
 * IgnoreUnknownPropsMigrationStrategy.
 */
using Quanotra.Net.Json;
using Quanotra.Net.Json.MigrationStrategies;


namespace Quanotra.Auth
{
	public sealed class UserPersona
	{
		private readonly ResourceScope resourceScope;

		public UserPersona(int id, ScopedClaims claims = null)
		{
			this.Id = id;
			this.Claims = claims ?? ScopedClaims.Empty;
			// Computed once, since Claims cannot change after construction, and read by every
			// scope match.
			this.resourceScope = this.Claims.Claims.GetScope();
		}

		public int Id
		{
			get;
		}

		public ScopedClaims Claims
		{
			get;
		}

		public ResourceScope GetResourceScope()
		{
			return this.resourceScope;
		}

		public static IMigrationStrategy GetMigrationStrategy()
		{
			return MigrationStrategyProvider.Resolve<IgnoreUnknownPropsMigrationStrategy>();
		}
	}
}

namespace Quanotra.Net.Json.MigrationStrategies;

/// <summary>
/// Hands out one shared instance of each migration strategy type.
/// </summary>
public static class MigrationStrategyProvider
{
	public static IMigrationStrategy Resolve<T>() where T : IMigrationStrategy, new()
	{
		return Instance<T>.Value;
	}

	private static class Instance<T> where T : IMigrationStrategy, new()
	{
		public static readonly IMigrationStrategy Value = new T();
	}
}

/*
 * Create always returns a new DummyIdentitiesStore, so identity operations never store or find
 * anything.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Storage.Identities;

namespace Quanotra.Banking.Storage.Implementation.Identities
{
	internal class IdentitiesStoreFactory
	{
		public IIdentitiesStore Create()
		{
			var platform = InterfaceProvider.Provide<IPlatform>();
			return new DummyIdentitiesStore();
		}
	}
}

/*
 * Builds a configuration with no machines and no users, then checks that With, given only a users
 * argument, returns a configuration whose shared user list is exactly that one address.
 */
using System.Collections.Generic;
using Quanotra.Mandate.Model.Structure;
using Xunit;

namespace Quanotra.Sync.Client.Cresus.Tests
{
    public class ConfigurationInfoTests
    {
        [Fact]
        public void With_OnlyNewUsers_ReturnsACopyHoldingThoseUsers()
        {
            var config = new ConfigurationInfo(new ConnectionInfo("b", "k", "http://127.0.0.1/"), new SharedInfo(new List<MachineInfo>(), new List<string>()), "m1", "Firm", "");

            var changed = config.With(users: new[] { "a@b.ch" });

            Assert.Equal(new[] { "a@b.ch" }, changed.Shared.UserEmails);
        }
    }
}

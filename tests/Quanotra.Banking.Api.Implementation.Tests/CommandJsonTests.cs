/*
 * Parses command JSON through CommandFactory and checks that the Type name picks the concrete
 * command class, with case ignored. It also checks that unknown types, invalid issuers and
 * truncated JSON are refused. The constructor registers the base implementations, and Read builds
 * the JSON by joining its arguments without escaping them.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Implementation.Commands;
using Quanotra.Banking.Base.Implementation;
using Xunit;

namespace Quanotra.Banking.Api.Implementation.Tests
{
    /// <summary>
    /// Commands as the shell reads them: the JSON "Type" picks the command class by its name.
    /// </summary>
    public sealed class CommandJsonTests
    {
        public CommandJsonTests()
        {
            // xUnit builds a new instance for every test, so this registration runs before each
            // test method.
            BaseInterfaceInitializer.Initialize();
        }

        private static ICommand Read(string type, string issuer = "Acme")
            => new CommandFactory().CreateFromJson("{\"Type\":\"" + type + "\",\"Identification\":\"" + Guid.NewGuid()
                + "\",\"UserConfig\":{\"Issuer\":\"" + issuer + "\",\"Url\":\"http://127.0.0.1:9/\",\"DataPath\":\"/tmp\"},\"Name\":\"K\",\"Value\":\"V\"}");

        [Theory]
        [InlineData("LoadIssuer", typeof(LoadIssuerCommand))]
        [InlineData("setsetting", typeof(SetSettingCommand))]
        public void TheTypeSelectsTheCommandClass(string type, Type expected)
        {
            var command = Read(type);

            // The lowercase setsetting case shows that the class lookup ignores case. Check on the
            // cast command must then pass with the extra Name and Value fields present in every
            // JSON.
            Assert.IsType(expected, command);
            Assert.Equal("Acme", command.UserConfig.Issuer);
            ((Command)command).Check();
        }

        [Theory]
        [InlineData("NoSuchCommand", "Acme")]
        [InlineData("LoadIssuer", "Ac me")]
        public void UnknownTypesAndInvalidIssuersAreRefused(string type, string issuer)
        {
            // A space in the issuer is enough to refuse the command. ThrowsAny accepts any
            // exception type, so the test does not fix which one is raised.
            Assert.ThrowsAny<Exception>(() => Read(type, issuer));
        }

        [Fact]
        public void MalformedJsonIsRefused()
        {
            Assert.ThrowsAny<Exception>(() => new CommandFactory().CreateFromJson("{\"Type\":\"LoadIssuer\","));
        }
    }
}

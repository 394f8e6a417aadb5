// Stand-in for NDesk.Options (not served): the OptionSet that 065 builds and parses, handed on to the Mono.Options package.
namespace NDesk.Options
{
    public class OptionSet : Mono.Options.OptionSet
    {
    }
}

/*
 * Setup forwards the root path to IbanKernel.Configure, and GetResolver returns the given registry
 * unchanged as IIbanResolver.
 */
namespace Quanotra.Pay.SixIbanTool
{
    public static class IbanResolver
    {
        public static void Setup(string rootPath)
        {
            IbanKernel.Configure(rootPath);
        }

        public static IIbanResolver GetResolver(BankRegistry registry)
        {
            return registry;
        }
    }
}

/*
 * Tells which operating system runs the code, and the user name.
 */
namespace Quanotra.Banking.Base.Core
{
    public interface IPlatform
    {
        bool IsRunningOnWindows();
        bool IsRunningOnMacOS();
        Platforms GetPlatform();
        string GetUserName();
    }
}

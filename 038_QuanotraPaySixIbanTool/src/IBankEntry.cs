/*
 * One bank or branch entry: its Iid, names, address, SWIFT code and flags, plus MainIid and NewIid
 * holding further ids.
 */
namespace Quanotra.Pay.SixIbanTool
{
    public interface IBankEntry
    {
        string Iid { get; }

        string PC { get; }

        string Name { get; }

        IBankAddress Address { get; }

        bool IsSharedPC { get; }

        bool IsOutdated { get; }

        bool IsQriid { get; }

        string MainIid { get; }

        string NewIid { get; }

        string ShortName { get; }

        string FullName { get; }

        string Swift { get; }
    }
}

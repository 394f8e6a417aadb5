/*
 * Pairs an old IID with the IID that replaces it, parsed from a semicolon-separated line. Value
 * equality over both IIDs lets identical pairs compare equal.
 */
namespace Quanotra.Pay.SixIbanTool
{
    using System;

    public class BankRemapping : IEquatable<BankRemapping>
    {
        private BankRemapping(string fromIid, string toIid)
        {
            this.FromIid = fromIid;
            this.ToIid = toIid;
        }

        public static BankRemapping Parse(string line)
        {
            // Line format : XXXXX;xxNEWISR;oldisr*newisr;DESCRIPTION

            var parts = line.Split(';');

            // At least three fields are required, though only the first two are used. "123;456;x"
            // maps 123 to 456, while "123;456" yields null.
            if (parts.Length > 2)
            {
                var fromIid = parts[0];
                var toIid = parts[1];
                if (!string.IsNullOrEmpty(fromIid) && !string.IsNullOrEmpty(toIid))
                {
                    return new BankRemapping(fromIid, toIid);
                }
            }

            return null;
        }

        public string FromIid { get; }

        public string ToIid { get; }

        public bool Equals(BankRemapping other)
        {
            if (other == null)
            {
                return false;
            }
            return this.FromIid == other.FromIid && this.ToIid == other.ToIid;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as BankRemapping);
        }

        public override int GetHashCode()
        {
            // Under XOR, A→B and B→A hash alike, but Equals still tells them apart.
            return this.FromIid.GetHashCode() ^ this.ToIid.GetHashCode();
        }
    }
}

/*
 * Describes GDI+ text by size alone, with value equality. Two instances with Size 12 are equal and
 * hash alike, while instances with 12 and 14 are not.
 */
using System;
using System.Drawing;

namespace SwissQRInvoice.Generation.Internal
{
    internal sealed class GDIStringRenderingInfo : StringRenderingInfo, IEquatable<GDIStringRenderingInfo>
    {
        public int Size { get; }

        public GDIStringRenderingInfo(int size)
        {
            this.Size = size;
        }

        public bool Equals(GDIStringRenderingInfo other)
        {
            if (other is null)
                return false;

            return this.Size == other.Size;
        }

        public override bool Equals(object obj)
        {
            // The type test also rejects null, so Equals(null) returns false without reaching the
            // typed overload.
            if (obj is not GDIStringRenderingInfo)
                return false;

            return this.Equals(obj as GDIStringRenderingInfo);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(this.Size);
        }
    }
}

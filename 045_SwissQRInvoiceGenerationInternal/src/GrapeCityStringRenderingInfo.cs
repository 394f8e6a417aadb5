/*
 * Describes GcImaging text by size in graphic units and by colour, with value equality over both.
 * Requests with the same size and colour therefore compare and hash alike.
 */
using System;
using System.Drawing;

namespace SwissQRInvoice.Generation.Internal
{
    internal sealed class GrapeCityStringRenderingInfo : StringRenderingInfo, IEquatable<GrapeCityStringRenderingInfo>
    {
        public float Size { get; }
        public Color Color { get; }

        public GrapeCityStringRenderingInfo(float size, Color color)
        {
            this.Size = size;
            this.Color = color;
        }

        public bool Equals(GrapeCityStringRenderingInfo other)
        {
            if (other is null)
                return false;

            // Size is compared exactly as a float, so 12.0 and 12.000001 count as different.
            // Color.Equals also compares how a colour was specified, so a named Black differs from
            // the same ARGB value.
            return this.Size == other.Size && this.Color.Equals(other.Color);
        }

        public override bool Equals(object obj)
        {
            if (obj is not GrapeCityStringRenderingInfo)
                return false;

            return this.Equals(obj as GrapeCityStringRenderingInfo);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(this.Size, this.Color);
        }
    }
}

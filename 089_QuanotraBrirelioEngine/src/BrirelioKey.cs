/*
 * Identifies a web service context by the pair of version and mode, with value equality. Two keys
 * are equal when both fields compare equal with ==, and their hash is the XOR of the two field
 * hashes. Equal keys therefore hash alike, which is what dictionary lookup needs.
 */
using System;

namespace Quanotra.Brirelio.Engine
{
    public class BrirelioKey : IEquatable<BrirelioKey>
    {
        public BrirelioKey(BrirelioVersion version, BrirelioMode mode)
        {
            this.version = version;
            this.mode = mode;
        }

        public BrirelioVersion Version
        {
            get { return this.version; }
        }

        public BrirelioMode Mode
        {
            get { return this.mode; }
        }

        public override int GetHashCode()
        {
            return this.version.GetHashCode () ^ this.mode.GetHashCode ();
        }

        public override bool Equals(object obj)
        {
            // An object that is not a BrirelioKey becomes null through the as cast and so compares
            // unequal.
            return this.Equals (obj as BrirelioKey);
        }

        public override string ToString()
        {
            // Formats as version and mode joined by a dot.
            return string.Format ("{0}.{1}", this.version, this.mode);
        }

        readonly BrirelioVersion version;
        readonly BrirelioMode mode;

        #region IEquatable<BrirelioKey> Members

        public bool Equals(BrirelioKey other)
        {
            if (object.ReferenceEquals (this, other))
            {
                return true;
            }

            // Null is never equal. Otherwise both the version and the mode must match.
            return other != null && this.version == other.version && this.mode == other.mode;
        }

        #endregion
    }
}

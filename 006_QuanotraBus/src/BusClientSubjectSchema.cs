/*
 * Pairs a subject string with an integer schema id as an immutable value with member-wise
 * equality, so instances can serve as dictionary or set keys.
 */
namespace Quanotra.Bus
{
    public readonly struct BusClientSubjectSchema : System.IEquatable<BusClientSubjectSchema>
    {
        public BusClientSubjectSchema(string subject, int schemaId)
        {
            // A null subject is rejected here, so Subject is non-null except in a
            // default-constructed struct, where it stays null.
            this.Subject = subject ?? throw new System.ArgumentNullException(nameof(subject));
            this.SchemaId = schemaId;
        }

        public string Subject { get; }
        public int SchemaId { get; }

        public bool Equals(BusClientSubjectSchema other)
        {
            // Subjects compare ordinally and case-sensitively, so "a" and "A" with equal ids are
            // unequal.
            return this.Subject == other.Subject && this.SchemaId == other.SchemaId;
        }

        public override bool Equals(object obj)
        {
            return obj is BusClientSubjectSchema o && this.Equals(o);
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(this.Subject, this.SchemaId);
        }

        public static bool operator ==(BusClientSubjectSchema a, BusClientSubjectSchema b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(BusClientSubjectSchema a, BusClientSubjectSchema b)
        {
            return !(a == b);
        }
    }
}

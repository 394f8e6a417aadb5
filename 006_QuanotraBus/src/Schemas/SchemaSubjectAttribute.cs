namespace Quanotra.Bus.Schemas;

/// <summary>
/// Names the schema subject under which a message type travels on the bus.
/// </summary>
[System.AttributeUsage (System.AttributeTargets.Class | System.AttributeTargets.Struct, Inherited = false)]
public sealed class SchemaSubjectAttribute(string subject) : System.Attribute
{
	public string Subject { get; } = subject ?? throw new System.ArgumentNullException (nameof (subject));
}

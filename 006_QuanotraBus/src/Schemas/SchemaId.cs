namespace Quanotra.Bus.Schemas;

/// <summary>
/// Id of a registered message schema.
/// </summary>
public readonly record struct SchemaId(int Value);

// ReSharper disable InconsistentNaming

namespace Quanotra.Bus;

/// <summary>
/// See struct type of same name generated from the schema.
/// </summary>
public record struct BusClientSubjectSchemaVersion(
	string		Subject,
	int			SchemaId,
	int			VersionNumber,
	string		VersionFingerprint) : System.IEquatable<BusClientSubjectSchemaVersion>;

/*
 * Immutable event record with login, mail and locale, published under the
 * duplicate-user-registration-attempted subject.
 */
using Quanotra.Bus.Schemas;

namespace Quanotra.Auth.Events;

[SchemaSubject("duplicate-user-registration-attempted")]
public sealed record UserDuplicateRegistrationAttemptedEvent(string Login, string Mail, string Locale);

/*
 * Immutable event record naming the login whose password reset completed.
 */
using Quanotra.Bus.Schemas;

namespace Quanotra.Auth.Events;

[SchemaSubject("password-reset-completed")]
public sealed record PasswordResetCompletedEvent(string Login);

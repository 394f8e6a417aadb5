/*
 * Immutable event record naming the login whose password reset failed.
 */
using Quanotra.Bus.Schemas;

namespace Quanotra.Auth.Events;

[SchemaSubject("password-reset-failed")]
public sealed record PasswordResetFailedEvent(string Login);

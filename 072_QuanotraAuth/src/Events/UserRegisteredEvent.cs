/*
 * Immutable event record with subject, login and mail, published under the user-registered
 * subject.
 */
using Quanotra.Bus.Schemas;

namespace Quanotra.Auth.Events;

[SchemaSubject("user-registered")]
public sealed record UserRegisteredEvent(string Subject, string Login, string Mail);

/*
 * Immutable event for a requested password reset, carrying the challenge; login is required, and
 * other null arguments are stored as empty strings.
 */
using Quanotra.Bus.Schemas;

namespace Quanotra.Auth.Events;

[SchemaSubject("password-reset-requested")]
public sealed record PasswordResetRequestedEvent {
    public PasswordResetRequestedEvent(string subject, string login, string mail, string challenge, string locale) {
        // The locale check receives the raw argument, possibly null, before any property is set.
        AuthLocales.EnsureEmptyOrSupportedLocale(locale);

        this.Subject = subject ?? "";
        this.Login = login ?? throw new ArgumentNullException(nameof(login));
        this.Mail = mail ?? "";
        this.Challenge = challenge ?? "";
        this.Locale = locale ?? "";
    }

    public string Subject { get; }

    public string Login { get; }

    public string Mail { get; }

    public string Challenge { get; }

    public string Locale { get; }
}

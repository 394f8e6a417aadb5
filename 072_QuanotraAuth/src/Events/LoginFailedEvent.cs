/*
 * Immutable event for a failed login; login is required, while a null subject, mail or locale is
 * stored as an empty string.
 */
using Quanotra.Bus.Schemas;

namespace Quanotra.Auth.Events;

[SchemaSubject("login-failed")]
public sealed record LoginFailedEvent {
    /// <summary>
    /// Used when only the login and locale are known, leaving subject and mail empty.
    /// </summary>
    public LoginFailedEvent(string login, string locale)
        : this("", login, "", locale) {
    }

    public LoginFailedEvent(string subject, string login, string mail, string locale) {
        // The locale check receives the raw argument, possibly null, before any property is set.
        AuthLocales.EnsureEmptyOrSupportedLocale(locale);

        this.Subject = subject ?? "";
        this.Login = login ?? throw new ArgumentNullException(nameof(login));
        this.Mail = mail ?? "";
        this.Locale = locale ?? "";
    }

    public string Subject { get; }

    public string Login { get; }

    public string Mail { get; }

    public string Locale { get; }
}

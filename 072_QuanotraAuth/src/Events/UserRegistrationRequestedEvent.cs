/*
 * Immutable event for a registration request; unlike the password-reset request, subject, login,
 * mail and challenge are all required and throw ArgumentNullException when null.
 */
using Quanotra.Bus.Schemas;

namespace Quanotra.Auth.Events;

[SchemaSubject("user-registration-requested")]
public sealed record UserRegistrationRequestedEvent {
    public UserRegistrationRequestedEvent(string subject, string login, string mail, string challenge, string locale) {
        this.Subject = subject ?? throw new ArgumentNullException(nameof(subject));
        this.Login = login ?? throw new ArgumentNullException(nameof(login));
        this.Mail = mail ?? throw new ArgumentNullException(nameof(mail));
        this.Challenge = challenge ?? throw new ArgumentNullException(nameof(challenge));
        // A null locale becomes "fr" rather than an empty string, and no locale check is made
        // here.
        this.Locale = locale ?? "fr";
    }

    public string Subject { get; }

    public string Login { get; }

    public string Mail { get; }

    public string Challenge { get; }

    public string Locale { get; }
}

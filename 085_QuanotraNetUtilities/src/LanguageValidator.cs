using System;
using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace Quanotra.Net.Utilities;

/// <summary>
/// Handlers valiations and conversions related to Languages.
/// </summary>
public static class LanguageValidator
{
    /// <summary>
    /// Determines if specified language string identifier is valid, employing a strict validation
    /// rule.
    /// </summary>
    public static bool IsValid([NotNullWhen(true)] string? value)
    {
        // The strict rule accepts only the four listed codes, so a true result also means the
        // value is not null.
        return LanguageValidator.IsValid(value, ValidationRule.Strict);
    }

    /// <summary>
    /// Determines if specified language string identifier is valid, employing the specified
    /// validation rule.
    /// </summary>
    public static bool IsValid(string? value, ValidationRule rule)
    {
        // Matching is case-sensitive: "FR" is rejected even though Normalize lowercases its input.
        return value switch
        {
            "fr" or "de" or "it" or "en" => true,
            "" when rule is ValidationRule.AcceptEmpty or ValidationRule.AcceptNullOrEmpty =>
                true,
            null when rule is ValidationRule.AcceptNullOrEmpty => true,
            _ => false,
        };
    }

    /// <summary>
    /// Verifies that the language identifier is valid.
    /// </summary>
    public static void Verify(string? value, ValidationRule rule)
    {
        if (!LanguageValidator.IsValid(value, rule))
        {
            throw new FormatException($"Invalid format for language '{value}'");
        }
    }

    /// <summary>
    /// Normalizes the language string identifier to be lower case.
    /// </summary>
    public static string Normalize(string? value)
    {
        // Normalize always uses the strict rule, so an empty or null value accepted by a looser
        // rule still comes back as an empty string.
        return LanguageValidator.IsValid(value) ? value.ToLowerInvariant() : "";
    }

    /// <summary>
    /// Verifies that the language identifier is valid and normalizes it to be lower case or
    /// remains empty when not valid. Throws an <see cref="FormatException"/> when the specified
    /// value is not a valid language identifier, under the given validation rule.
    /// </summary>
    public static string NormalizeOrThrow(string? value, ValidationRule rule)
    {
        // Verify runs first, so an invalid value throws before anything is normalized.
        LanguageValidator.Verify(value, rule);
        return LanguageValidator.Normalize(value);
    }
}

/*
 * Configuration error tagged with the infrastructure layer code, the "Config" category and the
 * Errors member name, such as "InvalidDataPath".
 */
using System;
using Quanotra.Banking.Base.Exceptions;

namespace Quanotra.Banking.Infrastructure.Exceptions;

public class ConfigException : BankingException
{
    public ConfigException(string message, Errors code, Exception innerException = null)
        : base(message, LayerInfo.Code, "Config", code.ToString(), innerException) { }

    public enum Errors
    {
        InvalidDataPath,
    }
}

/*
 * Marks path comparison as case sensitive, insensitive, or not known.
 */
namespace Quanotra.Banking.Storage.File
{
  public enum CaseSensitivity
  {
    Sensitive,
    Insensitive,
    Unknown
  }
}

namespace Quanotra.Banking.Storage.LocalStorage
{
  /// <summary>
  /// Local storage kept in a table of a database that the owner supplies.
  /// </summary>
  public interface IDatabaseLocalStorage : ILocalStorage
  {
  }
}

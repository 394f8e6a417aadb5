/*
 * Holds one column's description from a table-info row: its position id, name, declared type, a
 * nullability flag and its default value as text.
 */
namespace Quanotra.Banking.EventStore.Implementation.ES
{
  internal class ColumnInfo
  {
    public ColumnInfo(int id, string name, string dataType, bool isNullable, string defaultValue)
    {
      Id = id;
      Name = name;
      DataType = dataType;
      InNullable = isNullable;
      DefaultValue = defaultValue;
    }

    public int Id { get; }
    public string Name { get; }
    public string DataType { get; }
    public bool InNullable { get; }
    public string DefaultValue { get; }
  }
}

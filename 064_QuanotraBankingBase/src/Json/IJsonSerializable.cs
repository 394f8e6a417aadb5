namespace Quanotra.Banking.Base.Json
{
    /// <summary>
    /// A factory that reads its element from JSON and writes it back.
    /// </summary>
    public interface IJsonSerializable<T>
    {
        T CreateFromJson(string json);
        string ExportToJson(T element);
    }
}

namespace Quanotra
{
	/// <summary>
	/// The <c>ICloneable</c> interface should be implemented by all objects
	/// returned by the Clone method.
	/// </summary>
	/// <typeparam name="T">The entity type.</typeparam>
	public interface ICloneable<T>
	{
		/// <summary>
		/// Creates a clone of the object.
		/// </summary>
		/// <returns>The clone of the object.</returns>
		T Clone();
	}
}

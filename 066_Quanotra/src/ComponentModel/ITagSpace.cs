namespace Quanotra.ComponentModel
{
	/// <summary>
	/// The namespace side of a tag space, which does not depend on its enum type.
	/// </summary>
	public interface ITagSpace
	{
		RString Namespace(string namespaceName);
		RString[] NamespaceNames(IRange revision);
		IRange LastRevision();
	}
}

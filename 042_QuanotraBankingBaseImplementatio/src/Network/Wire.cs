/*
 * Names HTTP request methods and payload content kinds as enumerations.
 */
namespace Quanotra.Banking.Base.Implementation.Network
{
	internal enum NetworkMethod
	{
		GET,
		PUT,
		POST,
		DELETE,
	}

	internal enum ContentType
	{
		None,
		Binary,
		Text,
		Json,
		Xml,
	}
}

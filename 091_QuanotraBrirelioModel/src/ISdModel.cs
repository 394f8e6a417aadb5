/*
 * Common contract for XML-backed model objects: version, root element, the root's tag under three
 * tag sets, and a ToString taking an IIndent.
 */
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public interface ISdModel
	{
		BrirelioVersion Version
		{
			get;
		}
		XElement Root
		{
			get;
		}
		SdTag RootSdTag
		{
			get;
		}
		SdcTag RootSdcTag
		{
			get;
		}
		SdstTag RootSdstTag
		{
			get;
		}
		string ToString(IIndent indent);
	}
}

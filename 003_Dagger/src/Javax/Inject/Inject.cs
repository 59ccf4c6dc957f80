using System;
using Android.Runtime;

namespace Javax.Inject
{
	// Metadata.xml XPath class reference: path="/api/package[@name='javax.inject']/annotation[@name='Inject']"
	[Annotation ("javax.inject.Inject")]
	public class InjectAttribute : Attribute
	{
	}
}

using System;
using Android.Runtime;

namespace Javax.Inject
{
	// Metadata.xml XPath class reference: path="/api/package[@name='javax.inject']/annotation[@name='Qualifier']"
	[Annotation ("javax.inject.Qualifier")]
	public class QualifierAttribute : Attribute
	{
	}
}

using System;
using Android.Runtime;

namespace Javax.Inject
{
	// Metadata.xml XPath class reference: path="/api/package[@name='javax.inject']/annotation[@name='Scope']"
	[Annotation ("javax.inject.Scope")]
	public class ScopeAttribute : Attribute
	{
	}
}

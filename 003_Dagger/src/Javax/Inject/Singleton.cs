using System;
using Android.Runtime;

namespace Javax.Inject
{
	// Metadata.xml XPath class reference: path="/api/package[@name='javax.inject']/annotation[@name='Singleton']"
	[Annotation ("javax.inject.Singleton")]
	public class SingletonAttribute : Attribute
	{
	}
}

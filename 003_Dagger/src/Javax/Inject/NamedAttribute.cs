using System;
using Android.Runtime;

namespace Javax.Inject
{
	// Metadata.xml XPath class reference: path="/api/package[@name='javax.inject']/annotation[@name='Named']"
	[global::Android.Runtime.Annotation ("javax.inject.Named")]
	public class NamedAttribute : global::System.Attribute
	{
		// Metadata.xml XPath annotation element reference: path="/api/package[@name='javax.inject']/annotation[@name='Named']/element[@name='value']"
		[Register ("value")]
		public string Value { get; set; }
	}
}

using System;
using Android.Runtime;

namespace Dagger
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='dagger']/interface[@name='Lazy']"
	[Register ("dagger/Lazy", "", "Dagger.ILazyInvoker")]
	public partial interface ILazy : global::Android.Runtime.IJavaObject
	{

		// Metadata.xml XPath method reference: path="/api/package[@name='dagger']/interface[@name='Lazy']/method[@name='get' and count(parameter)=0]"
		[Register ("get", "()Ljava/lang/Object;", "GetGetHandler:Dagger.ILazyInvoker, Zenteza.Android")]
		global::Java.Lang.Object Get ();

	}
}

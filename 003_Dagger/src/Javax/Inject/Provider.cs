using System;
using Android.Runtime;

namespace Javax.Inject
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='javax.inject']/interface[@name='Provider']"
	[Register ("javax/inject/Provider", "", "Javax.Inject.IProviderInvoker")]
	public partial interface IProvider : global::Android.Runtime.IJavaObject
	{
		// Metadata.xml XPath method reference: path="/api/package[@name='javax.inject']/interface[@name='Provider']/method[@name='get' and count(parameter)=0]"
		[Register ("get", "()Ljava/lang/Object;", "GetGetHandler:Javax.Inject.IProviderInvoker, Zenteza.Android")]
		global::Java.Lang.Object Get ();

	}
}

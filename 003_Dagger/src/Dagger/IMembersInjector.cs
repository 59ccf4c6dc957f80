using System;
using Android.Runtime;

namespace Dagger
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='dagger']/interface[@name='MembersInjector']"
	[Register ("dagger/MembersInjector", "", "Dagger.IMembersInjectorInvoker")]
	public partial interface IMembersInjector : global::Android.Runtime.IJavaObject
	{

		// Metadata.xml XPath method reference: path="/api/package[@name='dagger']/interface[@name='MembersInjector']/method[@name='injectMembers' and count(parameter)=1 and parameter[1][@type='java.lang.Object']]"
		[Register ("injectMembers", "(Ljava/lang/Object;)V", "GetInjectMembers_Ljava_lang_Object_Handler:Dagger.IMembersInjectorInvoker, Zenteza.Android")]
		void InjectMembers (global::Java.Lang.Object instance);

	}
}

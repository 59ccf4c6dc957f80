using Android.Runtime;

namespace Dagger
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='dagger']/interface[@name='Module']"
	[Register ("dagger/Module", "", "Dagger.IModuleInvoker")]
	public partial interface IModule : global::Java.Lang.Annotation.IAnnotation
	{

		// Metadata.xml XPath method reference: path="/api/package[@name='dagger']/interface[@name='Module']/method[@name='addsTo' and count(parameter)=0]"
		[Register ("addsTo", "()Ljava/lang/Class;", "GetAddsToHandler:Dagger.IModuleInvoker, Zenteza.Android")]
		global::Java.Lang.Class AddsTo ();

		// Metadata.xml XPath method reference: path="/api/package[@name='dagger']/interface[@name='Module']/method[@name='complete' and count(parameter)=0]"
		[Register ("complete", "()Z", "GetCompleteHandler:Dagger.IModuleInvoker, Zenteza.Android")]
		bool Complete ();

		// Metadata.xml XPath method reference: path="/api/package[@name='dagger']/interface[@name='Module']/method[@name='includes' and count(parameter)=0]"
		[Register ("includes", "()[Ljava/lang/Class;", "GetIncludesHandler:Dagger.IModuleInvoker, Zenteza.Android")]
		global::Java.Lang.Class[] Includes ();

		// Metadata.xml XPath method reference: path="/api/package[@name='dagger']/interface[@name='Module']/method[@name='injects' and count(parameter)=0]"
		[Register ("injects", "()[Ljava/lang/Class;", "GetInjectsHandler:Dagger.IModuleInvoker, Zenteza.Android")]
		global::Java.Lang.Class[] Injects ();

		// Metadata.xml XPath method reference: path="/api/package[@name='dagger']/interface[@name='Module']/method[@name='library' and count(parameter)=0]"
		[Register ("library", "()Z", "GetLibraryHandler:Dagger.IModuleInvoker, Zenteza.Android")]
		bool Library ();

		// Metadata.xml XPath method reference: path="/api/package[@name='dagger']/interface[@name='Module']/method[@name='overrides' and count(parameter)=0]"
		[Register ("overrides", "()Z", "GetOverridesHandler:Dagger.IModuleInvoker, Zenteza.Android")]
		bool Overrides ();

		// Metadata.xml XPath method reference: path="/api/package[@name='dagger']/interface[@name='Module']/method[@name='staticInjections' and count(parameter)=0]"
		[Register ("staticInjections", "()[Ljava/lang/Class;", "GetStaticInjectionsHandler:Dagger.IModuleInvoker, Zenteza.Android")]
		global::Java.Lang.Class[] StaticInjections ();

	}
}

using System;
using Android.Runtime;

namespace Com.Zenteza.Publisher
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.zenteza.publisher']/interface[@name='EventListener']"
	[Register ("com/zenteza/publisher/EventListener", "", "Com.Zenteza.Publisher.IEventListenerInvoker")]
	public partial interface IEventListener : global::Android.Runtime.IJavaObject
	{

		// Metadata.xml XPath method reference: path="/api/package[@name='com.zenteza.publisher']/interface[@name='EventListener']/method[@name='onAdEnd' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("onAdEnd", "(Z)V", "GetOnAdEnd_ZHandler:Com.Zenteza.Publisher.IEventListenerInvoker, Zenteza.Android")]
		void OnAdEnd (bool wasSuccessfulView);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.zenteza.publisher']/interface[@name='EventListener']/method[@name='onAdPlayableChanged' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("onAdPlayableChanged", "(Z)V", "GetOnAdPlayableChanged_ZHandler:Com.Zenteza.Publisher.IEventListenerInvoker, Zenteza.Android")]
		void OnAdPlayableChanged (bool isAdPlayable);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.zenteza.publisher']/interface[@name='EventListener']/method[@name='onAdStart' and count(parameter)=0]"
		[Register ("onAdStart", "()V", "GetOnAdStartHandler:Com.Zenteza.Publisher.IEventListenerInvoker, Zenteza.Android")]
		void OnAdStart ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.zenteza.publisher']/interface[@name='EventListener']/method[@name='onAdUnavailable' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("onAdUnavailable", "(Ljava/lang/String;)V", "GetOnAdUnavailable_Ljava_lang_String_Handler:Com.Zenteza.Publisher.IEventListenerInvoker, Zenteza.Android")]
		void OnAdUnavailable (string reason);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.zenteza.publisher']/interface[@name='EventListener']/method[@name='onVideoView' and count(parameter)=3 and parameter[1][@type='boolean'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("onVideoView", "(ZII)V", "GetOnVideoView_ZIIHandler:Com.Zenteza.Publisher.IEventListenerInvoker, Zenteza.Android")]
		void OnVideoView (bool isCompletedView, int watchedMillis, int videoDurationMillis);

	}
}

using System;
using Android.Runtime;

namespace Com.Nineoldandroids.Animation
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.nineoldandroids.animation']/interface[@name='TypeEvaluator']"
	[Register ("com/nineoldandroids/animation/TypeEvaluator", "", "Com.Nineoldandroids.Animation.ITypeEvaluatorInvoker")]
	public partial interface ITypeEvaluator : global::Android.Runtime.IJavaObject
	{
		// Metadata.xml XPath method reference: path="/api/package[@name='com.nineoldandroids.animation']/interface[@name='TypeEvaluator']/method[@name='evaluate' and count(parameter)=3 and parameter[1][@type='float'] and parameter[2][@type='java.lang.Object'] and parameter[3][@type='java.lang.Object']]"
		[Register ("evaluate", "(FLjava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;", "GetEvaluate_FLjava_lang_Object_Ljava_lang_Object_Handler:Com.Nineoldandroids.Animation.ITypeEvaluatorInvoker, Zenteza.Android")]
		global::Java.Lang.Object Evaluate (float fraction, global::Java.Lang.Object startValue, global::Java.Lang.Object endValue);

	}
}

/*
 * The managed form of the dagger.Module annotation. Each property carries, in its Register name,
 * the annotation element it stands for. The attribute itself only stores values and makes no JNI
 * calls.
 */
using System;
using Android.Runtime;

namespace Dagger {
	[global::Android.Runtime.Annotation ("dagger.Module")]
	public class ModuleAttribute : global::System.Attribute {
		public ModuleAttribute ()
		{
		}

		/// <summary>
		/// AddsTo and the array properties hold Java.Lang.Class values, and unset properties keep
		/// the C# defaults of null or false.
		/// </summary>
		[Register ("addsTo")]
		public global::Java.Lang.Class AddsTo {
			get;
			set;
		}

		[Register ("complete")]
		public bool Complete {
			get;
			set;
		}

		[Register ("includes")]
		public global::Java.Lang.Class[] Includes {
			get;
			set;
		}

		[Register ("injects")]
		public global::Java.Lang.Class[] Injects {
			get;
			set;
		}

		[Register ("library")]
		public bool Library {
			get;
			set;
		}

		[Register ("overrides")]
		public bool Overrides {
			get;
			set;
		}

		[Register ("staticInjections")]
		public global::Java.Lang.Class[] StaticInjections {
			get;
			set;
		}
	}
}

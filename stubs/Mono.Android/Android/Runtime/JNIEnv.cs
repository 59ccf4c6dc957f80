// Stands in for Android.Runtime.JNIEnv of Xamarin's Mono.Android. There is no Java VM here:
// classes, methods and fields are named by handles that this table hands out, objects are the
// managed peers of Java.Lang.Object, a field keeps what was set in it, and a Java method call has
// nothing to run, so it answers its type's default; a class's static accessor of its own one
// instance answers that one object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Runtime
{
	public static class JNIEnv
	{
		private static readonly Dictionary<string, IntPtr> Ids = new Dictionary<string, IntPtr>();
		private static readonly Dictionary<IntPtr, string> ClassNames = new Dictionary<IntPtr, string>();
		private static readonly Dictionary<Tuple<IntPtr, IntPtr>, IntPtr> Fields = new Dictionary<Tuple<IntPtr, IntPtr>, IntPtr>();
		private static readonly Dictionary<IntPtr, IntPtr> SingleInstances = new Dictionary<IntPtr, IntPtr>();

		private static IntPtr Id(string key)
		{
			lock (Ids)
			{
				IntPtr id;
				if (!Ids.TryGetValue(key, out id))
				{
					id = PeerTable.NewHandle();
					Ids[key] = id;
				}
				return id;
			}
		}

		public static IntPtr FindClass(string className)
		{
			var id = Id("class:" + className);
			lock (Ids)
			{
				ClassNames[id] = className;
			}
			return id;
		}

		public static IntPtr FindClass(string className, ref IntPtr cachedJniClassHandle)
		{
			if (cachedJniClassHandle == IntPtr.Zero)
			{
				cachedJniClassHandle = FindClass(className);
			}
			return cachedJniClassHandle;
		}

		public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
		{
			return Id("method:" + kls + ":" + name + signature);
		}

		/// <summary>
		/// A static method that takes nothing and returns its own class (getInstance) is marked as the
		/// accessor of the class's one instance.
		/// </summary>
		public static IntPtr GetStaticMethodID(IntPtr kls, string name, string signature)
		{
			var id = Id("static method:" + kls + ":" + name + signature);
			lock (Ids)
			{
				string className;
				if (ClassNames.TryGetValue(kls, out className) && signature == "()L" + className + ";" && !SingleInstances.ContainsKey(id))
				{
					SingleInstances[id] = IntPtr.Zero;
				}
			}
			return id;
		}

		/// <summary>
		/// The accessor of a class's one instance answers it, made on the first call; any other static
		/// method answers null.
		/// </summary>
		public static IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms)
		{
			lock (Ids)
			{
				IntPtr instance;
				if (!SingleInstances.TryGetValue(jmethod, out instance))
				{
					return IntPtr.Zero;
				}
				if (instance == IntPtr.Zero)
				{
					SingleInstances[jmethod] = instance = PeerTable.NewHandle();
				}
				return instance;
			}
		}

		public static IntPtr GetFieldID(IntPtr kls, string name, string signature)
		{
			return Id("field:" + kls + ":" + name + signature);
		}

		public static IntPtr GetStaticFieldID(IntPtr kls, string name, string signature)
		{
			return Id("static:" + kls + ":" + name + signature);
		}

		/// <summary>
		/// Allocates the Java object that a managed constructor is about to bind; the peer then
		/// takes its handle through SetHandle.
		/// </summary>
		public static IntPtr StartCreateInstance(Type type, string jniCtorSignature, params JValue[] constructorParameters)
		{
			return PeerTable.NewHandle();
		}

		public static IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters)
		{
			return PeerTable.NewHandle();
		}

		public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters)
		{
		}

		public static void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId, params JValue[] constructorParameters)
		{
		}

		public static unsafe void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) { }
		public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { }
		public static unsafe void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms) { }
		public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return false; }
		public static bool CallNonvirtualBooleanMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return false; }
		public static int CallIntMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return 0; }
		public static unsafe IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) { return IntPtr.Zero; }
		public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return IntPtr.Zero; }
		public static unsafe IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms) { return IntPtr.Zero; }
		public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return IntPtr.Zero; }

		private static IntPtr GetField(IntPtr owner, IntPtr fieldId)
		{
			lock (Fields)
			{
				IntPtr value;
				Fields.TryGetValue(Tuple.Create(owner, fieldId), out value);
				return value;
			}
		}

		public static void SetField(IntPtr jobject, IntPtr jfieldID, IntPtr val)
		{
			lock (Fields)
			{
				Fields[Tuple.Create(jobject, jfieldID)] = val;
			}
		}

		public static void SetField(IntPtr jobject, IntPtr jfieldID, bool val)
		{
			SetField(jobject, jfieldID, new IntPtr(val ? 1 : 0));
		}

		public static IntPtr GetObjectField(IntPtr jobject, IntPtr jfieldID)
		{
			return GetField(jobject, jfieldID);
		}

		public static bool GetBooleanField(IntPtr jobject, IntPtr jfieldID)
		{
			return GetField(jobject, jfieldID) != IntPtr.Zero;
		}

		public static IntPtr GetStaticObjectField(IntPtr jclass, IntPtr jfieldID)
		{
			return GetField(jclass, jfieldID);
		}

		public static IntPtr NewString(string text)
		{
			return text == null ? IntPtr.Zero : new Java.Lang.String(text).Handle;
		}

		public static string GetString(IntPtr value, JniHandleOwnership transfer)
		{
			var peer = PeerTable.PeerOf(value);
			return peer == null ? null : peer.ToString();
		}

		public static IntPtr ToLocalJniHandle(IJavaObject value)
		{
			return value == null ? IntPtr.Zero : value.Handle;
		}

		/// <summary>
		/// References are not counted here: an object lives while its managed peer does.
		/// </summary>
		public static void DeleteLocalRef(IntPtr jobject)
		{
		}

		public static IntPtr NewGlobalRef(IntPtr jobject)
		{
			return jobject;
		}

		public static void DeleteGlobalRef(IntPtr jobject)
		{
		}

		/// <summary>
		/// Java names of the peer's class, its bases and its interfaces, from their Register attributes.
		/// </summary>
		private static IEnumerable<string> JavaTypesOf(IntPtr jobject)
		{
			var peer = PeerTable.PeerOf(jobject);
			if (peer == null)
			{
				return Enumerable.Empty<string>();
			}
			var type = peer.GetType();
			var types = new List<Type>();
			for (var t = type; t != null; t = t.BaseType)
			{
				types.Add(t);
			}
			types.AddRange(type.GetInterfaces());
			return types.Select(t => t.GetCustomAttributes(typeof(RegisterAttribute), false).Cast<RegisterAttribute>().FirstOrDefault())
				.Where(r => r != null).Select(r => r.Name).Concat(new[] { "java/lang/Object" });
		}

		public static IntPtr GetObjectClass(IntPtr jobject)
		{
			return FindClass(JavaTypesOf(jobject).DefaultIfEmpty("java/lang/Object").First());
		}

		public static bool IsInstanceOf(IntPtr obj, IntPtr clazz)
		{
			string name;
			lock (Ids)
			{
				ClassNames.TryGetValue(clazz, out name);
			}
			return name != null && JavaTypesOf(obj).Contains(name);
		}

		public static string GetClassNameFromInstance(IntPtr jobject)
		{
			return JavaTypesOf(jobject).DefaultIfEmpty("java/lang/Object").First().Replace('/', '.');
		}
	}
}

using System;
using Android.Runtime;
using Dagger.Internal;
using Xunit;

namespace BelviRen.Tests.Dagger
{
	public class ErrorHandlerInvokerTests
	{
		[Fact]
		public void A_java_object_that_is_no_error_handler_is_not_wrapped_as_one()
		{
			// A Java object of no bound class: only java.lang.Object.
			var handle = JNIEnv.StartCreateInstance(typeof(Java.Lang.Object), "()V");

			var error = Assert.Throws<InvalidCastException>(() =>
				Java.Lang.Object.GetObject<Linker.IErrorHandler>(handle, JniHandleOwnership.DoNotTransfer));

			Assert.Contains("'java.lang.Object'", error.Message);
			Assert.Contains("dagger.internal.Linker.ErrorHandler", error.Message);
		}
	}
}

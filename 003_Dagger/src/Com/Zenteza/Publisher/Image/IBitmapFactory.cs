using System;
using Android.Runtime;

namespace Com.Zenteza.Publisher.Image
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.zenteza.publisher.image']/interface[@name='BitmapFactory']"
	[Register ("com/zenteza/publisher/image/BitmapFactory", "", "Com.Zenteza.Publisher.Image.IBitmapFactoryInvoker")]
	public partial interface IBitmapFactory : global::Android.Runtime.IJavaObject
	{

		// Metadata.xml XPath method reference: path="/api/package[@name='com.zenteza.publisher.image']/interface[@name='BitmapFactory']/method[@name='getBitmap' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getBitmap", "(Ljava/lang/String;)Landroid/graphics/Bitmap;", "GetGetBitmap_Ljava_lang_String_Handler:Com.Zenteza.Publisher.Image.IBitmapFactoryInvoker, Zenteza.Android")]
		global::Android.Graphics.Bitmap GetBitmap (string key);

	}
}

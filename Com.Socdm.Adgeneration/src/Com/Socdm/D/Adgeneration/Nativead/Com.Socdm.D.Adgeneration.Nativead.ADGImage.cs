/*
 * Wraps the Java class ADGImage for .NET code. It has only the protected constructor that adopts a
 * Java reference under the given ownership.
 */
using System;
using Android.Runtime;

namespace Com.Socdm.D.Adgeneration.Nativead {
	/// <java-name>com/socdm/d/adgeneration/nativead/ADGImage</java-name>
	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/nativead/ADGImage", DoNotGenerateAcw=true)]
	public class ADGImage : global::Java.Lang.Object {
		protected ADGImage (nint javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}

/*
 * Wraps the Java class ADGData for .NET code. The protected handle constructor lets the runtime
 * wrap existing instances it receives from Java.
 */
using System;
using Android.Runtime;

namespace Com.Socdm.D.Adgeneration.Nativead {
	/// <java-name>com/socdm/d/adgeneration/nativead/ADGData</java-name>
	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/nativead/ADGData", DoNotGenerateAcw=true)]
	public class ADGData : global::Java.Lang.Object {
		protected ADGData (nint javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}

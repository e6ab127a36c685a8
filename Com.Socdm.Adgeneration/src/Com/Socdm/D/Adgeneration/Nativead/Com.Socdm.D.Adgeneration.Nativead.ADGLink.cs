/*
 * Wraps the Java class ADGLink for .NET code. It exposes only the protected constructor the
 * runtime uses to wrap an existing Java object.
 */
using System;
using Android.Runtime;

namespace Com.Socdm.D.Adgeneration.Nativead {
	/// <java-name>com/socdm/d/adgeneration/nativead/ADGLink</java-name>
	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/nativead/ADGLink", DoNotGenerateAcw=true)]
	public class ADGLink : global::Java.Lang.Object {
		protected ADGLink (nint javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}

/*
 * Wraps the Java class ADGMessage for .NET code. It has no members beyond the protected
 * constructor that wraps a Java handle it is given.
 */
using System;
using Android.Runtime;

namespace Com.Socdm.D.Adgeneration.Observer {
	/// <java-name>com/socdm/d/adgeneration/observer/ADGMessage</java-name>
	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/observer/ADGMessage", DoNotGenerateAcw=true)]
	public class ADGMessage : global::Java.Lang.Object {
		protected ADGMessage (nint javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}

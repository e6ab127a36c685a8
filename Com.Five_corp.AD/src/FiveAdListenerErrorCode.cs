/*
 * Exposes a Java enum type to managed code through JNI. Each member looks up its Java method or
 * static field by name and type signature in one shared peer-members table, converts the managed
 * arguments to JNI values, and wraps any returned Java reference as a managed object. Values,
 * ValueOf and A call class-level members. Get and ToInt call instance methods on the Java object
 * behind this wrapper. Strings passed in become temporary Java local references that are deleted
 * after the call.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.Collections.Generic;
using Com.Five_corp.AD;
namespace Com.Five_corp.AD {
	[global::Android.Runtime.Register ("com/five_corp/ad/FiveAdListener$ErrorCode", DoNotGenerateAcw=true)]
	public sealed class FiveAdListenerErrorCode : global::Java.Lang.Enum {
		/// <summary>
		/// The one lookup table for the Java class: class_ref, JniPeerMembers, ThresholdClass and
		/// ThresholdType all read from it, so every member resolves against the same Java type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/five_corp/ad/FiveAdListener$ErrorCode", typeof (FiveAdListenerErrorCode));
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java reference, and transfer tells the base class whether it takes
		/// ownership of that handle.
		/// </summary>
		internal FiveAdListenerErrorCode (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[Register ("values", "()[Lcom/five_corp/ad/FiveAdListener$ErrorCode;", "")]
		public static unsafe FiveAdListenerErrorCode[] Values ()
		{
			const string __id = "values.()[Lcom/five_corp/ad/FiveAdListener$ErrorCode;";
			try {
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// TransferLocalRef hands the local reference to the conversion, so the caller does
				// not delete it after its elements are copied into a managed array.
				return (FiveAdListenerErrorCode[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (FiveAdListenerErrorCode));
			} finally {
			}
		}

		[Register ("a")]
		public static IList<FiveAdListenerErrorCode> A {
			get {
				return JavaArray<FiveAdListenerErrorCode>.FromJniHandle (_members.StaticFields.GetObjectValue ("a.[Lcom/five_corp/ad/FiveAdListener$ErrorCode;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register (".ctor", "(Ljava/lang/String;I)V", "")]
		public unsafe FiveAdListenerErrorCode (string? p0, int p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java object is already attached to this wrapper, so a
			// second Java instance is not created.
			if (Handle != IntPtr.Zero)
				return;

			var native_p0 = JNIEnv.NewString (p0);
			try {
				const string __id = "(Ljava/lang/String;I)V";
				var __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (p1);
				// These steps run in order: create the Java object, bind its handle to this
				// wrapper, then finish construction with the same arguments.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// Deleting in finally frees the temporary Java string even if construction throws.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		[Register ("get", "(I)Lcom/five_corp/ad/FiveAdListener$ErrorCode;", "")]
		public unsafe FiveAdListenerErrorCode Get ([global::Android.Runtime.GeneratedEnum] FiveAdErrorCode p0)
		{
			try {
				var __args = stackalloc JniArgumentValue [1];
				// The enum travels as its underlying int to match the (I) signature, and ToInt
				// casts back the same way, so an int with no named FiveAdErrorCode member still
				// comes back as that raw number.
				__args [0] = new JniArgumentValue ((int) p0);
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("get.(I)Lcom/five_corp/ad/FiveAdListener$ErrorCode;", this, __args);
				return global::Java.Lang.Object.GetObject<FiveAdListenerErrorCode> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		[Register ("toInt", "()I", "")]
		[return: global::Android.Runtime.GeneratedEnum]
		public unsafe FiveAdErrorCode ToInt ()
		{
			try {
				var __rm = _members.InstanceMethods.InvokeAbstractInt32Method ("toInt.()I", this, null);
				return (FiveAdErrorCode) __rm;
			} finally {
			}
		}

		[Register ("valueOf", "(Ljava/lang/String;)Lcom/five_corp/ad/FiveAdListener$ErrorCode;", "")]
		public static unsafe FiveAdListenerErrorCode? ValueOf (string? p0)
		{
			const string __id = "valueOf.(Ljava/lang/String;)Lcom/five_corp/ad/FiveAdListener$ErrorCode;";
			var native_p0 = JNIEnv.NewString (p0);
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// The returned reference is wrapped or matched to an existing wrapper, and the
				// result may be null, which is why the return type is nullable.
				return global::Java.Lang.Object.GetObject<FiveAdListenerErrorCode> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

	}
}

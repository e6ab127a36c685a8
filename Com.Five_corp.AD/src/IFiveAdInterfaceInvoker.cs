/*
 * Wraps a Java object implementing com/five_corp/ad/FiveAdInterface so managed code can use it as
 * IFiveAdInterface. The constructor checks the instance's type and keeps a global reference to its
 * runtime class. Every member of this class looks up method IDs through that reference, and
 * Dispose releases it.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Five_corp.AD
{
	[Register("com/five_corp/ad/FiveAdInterface", DoNotGenerateAcw = true)]
	internal partial class IFiveAdInterfaceInvoker : global::Java.Lang.Object, IFiveAdInterface
	{
		static readonly JniPeerMembers _members = new XAPeerMembers("com/five_corp/ad/FiveAdInterface", typeof(IFiveAdInterfaceInvoker));

		IntPtr class_ref;

		static IntPtr java_class_ref
		{
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers
		{
			get { return _members; }
		}

		protected override IntPtr ThresholdClass
		{
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType
		{
			get { return _members.ManagedPeerType; }
		}

		public static IFiveAdInterface? GetObject(IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IFiveAdInterface>(handle, transfer);
		}

		static IntPtr Validate(IntPtr handle)
		{
			// This runs as the base constructor's argument, so a handle of the wrong type fails
			// with InvalidCastException before any wrapper is built.
			if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
				throw new InvalidCastException(string.Format("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance(handle), "com.five_corp.ad.FiveAdInterface"));
			return handle;
		}

		protected override void Dispose(bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef(class_ref);
			// Zeroing the field makes a repeated Dispose skip the delete.
			class_ref = IntPtr.Zero;
			base.Dispose(disposing);
		}

		public IFiveAdInterfaceInvoker(IntPtr handle, JniHandleOwnership transfer) : base(Validate(handle), transfer)
		{
			// GetObjectClass returns a local reference. It is promoted to a global one that
			// outlives this call, and the local reference is then freed.
			IntPtr local_ref = JNIEnv.GetObjectClass(Handle);
			class_ref = JNIEnv.NewGlobalRef(local_ref);
			JNIEnv.DeleteLocalRef(local_ref);
		}
	}
}

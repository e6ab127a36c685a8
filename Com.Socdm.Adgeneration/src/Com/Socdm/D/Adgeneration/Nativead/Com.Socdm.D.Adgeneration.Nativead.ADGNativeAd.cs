/*
 * Wraps a Java native-ad object so .NET code can construct it, read its parts and invoke its
 * tracking, click and measurement calls through JNI. Each method and property call finds its Java
 * method in the shared static _members table by a "name.signature" key, packs arguments into a
 * stack-allocated JniArgumentValue array, and turns the returned local reference into a managed
 * wrapper, string or list that takes that reference over. Each virtual member is paired with a
 * cached delegate field, a Get…Handler factory and an n_ callback, so that when a managed subclass
 * overrides the member, calls made from Java reach the override. Java object and list arguments
 * are held with GC.KeepAlive until the call returns, and temporary local references made for
 * strings and lists are deleted in finally blocks.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Socdm.D.Adgeneration.Nativead {

	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/nativead/ADGNativeAd", DoNotGenerateAcw=true)]
	public partial class ADGNativeAd : global::Java.Lang.Object {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']"
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/socdm/d/adgeneration/nativead/ADGNativeAd", typeof (ADGNativeAd));

		/// <summary>
		/// Raw JNI class handle read from the member table. It is internal, so only this assembly
		/// sees it, and `new` hides the class_ref of the base Java.Lang.Object.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Gives base-class helpers this class's member table, so any dispatch they do through
		/// JniPeerMembers looks up method IDs on this Java class rather than on java.lang.Object.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType mark where this wrapper stops and a managed subclass
		/// begins. When the instance is a subclass, InvokeVirtual… calls run the Java
		/// implementation non-virtually, so an override that calls base does not loop back into
		/// itself.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// The managed type paired with ThresholdClass. An instance whose GetType() differs from it
		/// is treated as a managed subclass.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime when Java hands back an instance that has no managed wrapper yet.
		/// The transfer value says whether the wrapper takes over the given reference or only
		/// borrows it.
		/// </summary>
		protected ADGNativeAd (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/constructor[@name='ADGNativeAd' and count(parameter)=1 and parameter[1][@type='org.json.JSONObject']]"
		[Register (".ctor", "(Lorg/json/JSONObject;)V", "")]
		public unsafe ADGNativeAd (global::Org.Json.JSONObject? p0) : base (
			IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already set when Java created this object and is activating its managed
			// peer, as with a subclass built from the Java side. Building a second Java instance
			// here would leave two Java objects for one wrapper, so the constructor returns early.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// One slot for the single JSONObject parameter. The stack array lives only as long
				// as this block, which covers both creation steps.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null JSONObject crosses to Java as a null reference (IntPtr.Zero) instead of
				// throwing here.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// For this exact type, StartCreateInstance builds the Java object in one step. For
				// a managed subclass it only allocates an instance of the subclass's Java class,
				// and FinishCreateInstance then runs the Java constructor named by the signature
				// on it.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Lorg/json/JSONObject;)V", GetType (), __args);
				// SetHandle sits between the two steps so that the managed peer is already bound
				// if the Java constructor calls an overridden method. TransferLocalRef makes the
				// wrapper take over the returned local reference and release it.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lorg/json/JSONObject;)V", this, __args);
			} finally {
				// Keeps the JSONObject wrapper reachable, so its handle is not released by
				// collection while Java may still be reading the raw value passed in __args.
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/constructor[@name='ADGNativeAd' and count(parameter)=4 and parameter[1][@type='org.json.JSONObject'] and parameter[2][@type='java.util.ArrayList'] and parameter[3][@type='double'] and parameter[4][@type='double']]"
		[Register (".ctor", "(Lorg/json/JSONObject;Ljava/util/ArrayList;DD)V", "")]
		public unsafe ADGNativeAd (global::Org.Json.JSONObject? p0, global::System.Collections.IList? p1, double p2, double p3) : base (
			IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early return as the one-argument constructor: a peer that Java is activating
			// already has its handle.
			if (Handle != IntPtr.Zero)
				return;

			// The list's Java local reference is made before the try, so the finally only deletes
			// a reference that was actually created.
			IntPtr native_p1 = global::Android.Runtime.JavaList.ToLocalJniHandle (p1);
			try {
				// Four slots in signature order: (Lorg/json/JSONObject;Ljava/util/ArrayList;DD)V
				// is a JSONObject, an ArrayList and two doubles, returning void.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				// p2 and p3 cross as Java doubles with no conversion.
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				// The signature string must match the Java constructor exactly. A mismatch, such
				// as Ljava/util/List; where the class declares ArrayList, makes the constructor
				// lookup fail.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Lorg/json/JSONObject;Ljava/util/ArrayList;DD)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lorg/json/JSONObject;Ljava/util/ArrayList;DD)V", this, __args);
			} finally {
				// Local references are not freed on their own while managed code keeps running, so
				// the list reference is deleted here once both creation steps are done with it.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Caches the delegate built by GetGetAccompanyHandler. The runtime finds that handler by
		/// the name given in the getter's Register attribute when it registers natives for a
		/// managed subclass that overrides Accompany.
		/// </summary>
		static Delegate? cb_getAccompany;
#pragma warning disable 0169
		/// <summary>
		/// Lazy creation without a lock. Two racing threads may each build a delegate and the later
		/// write wins, which does no harm because both wrap the same n_GetAccompany.
		/// </summary>
		static Delegate GetGetAccompanyHandler ()
		{
			// CreateDelegate wraps the callback so that a managed exception thrown inside it is
			// handled at the JNI boundary instead of unwinding through Java frames.
			if (cb_getAccompany == null)
				cb_getAccompany = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAccompany);
			return cb_getAccompany;
		}

		/// <summary>
		/// Entry point Java uses for getAccompany on a managed subclass. It finds the managed peer
		/// for native__this with DoNotTransfer, because Java still owns that reference, reads the
		/// possibly overridden Accompany, and returns a fresh local reference for Java to own.
		/// </summary>
		static IntPtr n_GetAccompany (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// A null Accompany is returned to Java as a null reference.
			return JNIEnv.ToLocalJniHandle (__this.Accompany);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getAccompany' and count(parameter)=0]"
		public virtual unsafe global::Com.Socdm.D.Adgeneration.Nativead.ADGData? Accompany {
			// Calls Java getAccompany, then GetObject takes over the returned local reference with
			// TransferLocalRef. It reuses a wrapper already bound to the same Java object or
			// creates one, and gives null when Java returns null.
			[Register ("getAccompany", "()Lcom/socdm/d/adgeneration/nativead/ADGData;", "GetGetAccompanyHandler")]
			get {
				// The key is "name.signature": "getAccompany" + "." + "()Lcom/…/ADGData;", meaning
				// no parameters and an object return. _members caches the method ID under it, so
				// only the first call pays for the JNI lookup.
				const string __id = "getAccompany.()Lcom/socdm/d/adgeneration/nativead/ADGData;";
				try {
					// null arguments, because getAccompany takes none.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGData> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Same lazy cache-and-register pattern as Accompany, bound to n_GetCtatext.
		/// </summary>
		static Delegate? cb_getCtatext;
#pragma warning disable 0169
		static Delegate GetGetCtatextHandler ()
		{
			if (cb_getCtatext == null)
				cb_getCtatext = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCtatext);
			return cb_getCtatext;
		}

		/// <summary>
		/// Reads the possibly overridden Ctatext and converts the managed wrapper back into a local
		/// reference that the calling Java frame owns.
		/// </summary>
		static IntPtr n_GetCtatext (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Ctatext);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getCtatext' and count(parameter)=0]"
		public virtual unsafe global::Com.Socdm.D.Adgeneration.Nativead.ADGData? Ctatext {
			// Returns an ADGData wrapper for Java getCtatext, with the local reference taken over
			// by GetObject.
			[Register ("getCtatext", "()Lcom/socdm/d/adgeneration/nativead/ADGData;", "GetGetCtatextHandler")]
			get {
				const string __id = "getCtatext.()Lcom/socdm/d/adgeneration/nativead/ADGData;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGData> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for Desc. The field is written only by GetGetDescHandler.
		/// </summary>
		static Delegate? cb_getDesc;
#pragma warning disable 0169
		static Delegate GetGetDescHandler ()
		{
			if (cb_getDesc == null)
				cb_getDesc = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDesc);
			return cb_getDesc;
		}

		/// <summary>
		/// Bridges Java getDesc to the managed Desc getter. Without registering this handler, an
		/// override of Desc would never be seen from Java.
		/// </summary>
		static IntPtr n_GetDesc (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Desc);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getDesc' and count(parameter)=0]"
		public virtual unsafe global::Com.Socdm.D.Adgeneration.Nativead.ADGData? Desc {
			// Returns Java getDesc as an ADGData wrapper. Repeated reads may return the same
			// wrapper instance when Java returns the same object.
			[Register ("getDesc", "()Lcom/socdm/d/adgeneration/nativead/ADGData;", "GetGetDescHandler")]
			get {
				const string __id = "getDesc.()Lcom/socdm/d/adgeneration/nativead/ADGData;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGData> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for the EventTrackers callback.
		/// </summary>
		static Delegate? cb_getEventTrackers;
#pragma warning disable 0169
		static Delegate GetGetEventTrackersHandler ()
		{
			if (cb_getEventTrackers == null)
				cb_getEventTrackers = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetEventTrackers);
			return cb_getEventTrackers;
		}

		static IntPtr n_GetEventTrackers (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// A list needs JavaList.ToLocalJniHandle rather than JNIEnv.ToLocalJniHandle, because
			// an override may return any IList, not only a Java-backed object.
			return global::Android.Runtime.JavaList.ToLocalJniHandle (__this.EventTrackers);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getEventTrackers' and count(parameter)=0]"
		public virtual unsafe global::System.Collections.IList? EventTrackers {
			// The Java return type is ArrayList (signature ()Ljava/util/ArrayList;).
			// JavaList.FromJniHandle takes over the local reference and exposes it as a
			// non-generic IList, so elements come back typed as object.
			[Register ("getEventTrackers", "()Ljava/util/ArrayList;", "GetGetEventTrackersHandler")]
			get {
				const string __id = "getEventTrackers.()Ljava/util/ArrayList;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Android.Runtime.JavaList.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for Ext.
		/// </summary>
		static Delegate? cb_getExt;
#pragma warning disable 0169
		static Delegate GetGetExtHandler ()
		{
			if (cb_getExt == null)
				cb_getExt = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetExt);
			return cb_getExt;
		}

		static IntPtr n_GetExt (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns whatever Java object the override gives as a local reference. There is no
			// type conversion here because the Java signature declares plain java.lang.Object.
			return JNIEnv.ToLocalJniHandle (__this.Ext);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getExt' and count(parameter)=0]"
		public virtual unsafe global::Java.Lang.Object? Ext {
			// Java declares Object as the return type, so the wrapper is a plain Java.Lang.Object.
			// Callers that need a more specific Java type convert it themselves, for example with
			// JavaCast.
			[Register ("getExt", "()Ljava/lang/Object;", "GetGetExtHandler")]
			get {
				const string __id = "getExt.()Ljava/lang/Object;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for IconImage. Each virtual getter keeps its own field, so overriding one
		/// member does not register the others.
		/// </summary>
		static Delegate? cb_getIconImage;
#pragma warning disable 0169
		static Delegate GetGetIconImageHandler ()
		{
			if (cb_getIconImage == null)
				cb_getIconImage = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetIconImage);
			return cb_getIconImage;
		}

		static IntPtr n_GetIconImage (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.IconImage);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getIconImage' and count(parameter)=0]"
		public virtual unsafe global::Com.Socdm.D.Adgeneration.Nativead.ADGImage? IconImage {
			// Returns Java getIconImage as an ADGImage wrapper, the same image type MainImage
			// returns.
			[Register ("getIconImage", "()Lcom/socdm/d/adgeneration/nativead/ADGImage;", "GetGetIconImageHandler")]
			get {
				const string __id = "getIconImage.()Lcom/socdm/d/adgeneration/nativead/ADGImage;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGImage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for Imptrackers.
		/// </summary>
		static Delegate? cb_getImptrackers;
#pragma warning disable 0169
		static Delegate GetGetImptrackersHandler ()
		{
			if (cb_getImptrackers == null)
				cb_getImptrackers = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetImptrackers);
			return cb_getImptrackers;
		}

		static IntPtr n_GetImptrackers (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts the overriding IList into a Java list local reference, in the same way
			// EventTrackers does.
			return global::Android.Runtime.JavaList.ToLocalJniHandle (__this.Imptrackers);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getImptrackers' and count(parameter)=0]"
		public virtual unsafe global::System.Collections.IList? Imptrackers {
			// Reads Java getImptrackers, declared as ArrayList, through a JavaList that takes over
			// the local reference.
			[Register ("getImptrackers", "()Ljava/util/ArrayList;", "GetGetImptrackersHandler")]
			get {
				const string __id = "getImptrackers.()Ljava/util/ArrayList;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Android.Runtime.JavaList.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for InformationIcon.
		/// </summary>
		static Delegate? cb_getInformationIcon;
#pragma warning disable 0169
		static Delegate GetGetInformationIconHandler ()
		{
			if (cb_getInformationIcon == null)
				cb_getInformationIcon = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetInformationIcon);
			return cb_getInformationIcon;
		}

		static IntPtr n_GetInformationIcon (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.InformationIcon);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getInformationIcon' and count(parameter)=0]"
		public virtual unsafe global::Com.Socdm.D.Adgeneration.Nativead.ADGData? InformationIcon {
			// Returns Java getInformationIcon as ADGData, the same data type used by Desc,
			// Ctatext, Optout and Sponsored.
			[Register ("getInformationIcon", "()Lcom/socdm/d/adgeneration/nativead/ADGData;", "GetGetInformationIconHandler")]
			get {
				const string __id = "getInformationIcon.()Lcom/socdm/d/adgeneration/nativead/ADGData;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGData> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate for the boolean getter. Its delegate shape is Func&lt;IntPtr, IntPtr,
		/// bool&gt; because the result crosses as a jboolean, not as a reference.
		/// </summary>
		static Delegate? cb_getInformationIconViewDefault;
#pragma warning disable 0169
		static Delegate GetGetInformationIconViewDefaultHandler ()
		{
			if (cb_getInformationIconViewDefault == null)
				cb_getInformationIconViewDefault = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_GetInformationIconViewDefault);
			return cb_getInformationIconViewDefault;
		}

		/// <summary>
		/// A boolean needs no reference handling: the override's value is returned to Java
		/// directly.
		/// </summary>
		static bool n_GetInformationIconViewDefault (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.InformationIconViewDefault;
		}
#pragma warning restore 0169

		/// <summary>
		/// The setter has its own cache and handler, named with the _Z suffix after its (Z)V
		/// signature, so getter and setter overrides register separately.
		/// </summary>
		static Delegate? cb_setInformationIconViewDefault_Z;
#pragma warning disable 0169
		static Delegate GetSetInformationIconViewDefault_ZHandler ()
		{
			if (cb_setInformationIconViewDefault_Z == null)
				cb_setInformationIconViewDefault_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetInformationIconViewDefault_Z);
			return cb_setInformationIconViewDefault_Z;
		}

		/// <summary>
		/// Java hands the flag as a plain bool, so the override receives it with no unwrapping.
		/// </summary>
		static void n_SetInformationIconViewDefault_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.InformationIconViewDefault = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getInformationIconViewDefault' and count(parameter)=0]"
		public virtual unsafe bool InformationIconViewDefault {
			// InvokeVirtualBooleanMethod returns a bool directly. Nothing is created that would
			// need releasing, which is why the finally block has nothing to do.
			[Register ("getInformationIconViewDefault", "()Z", "GetGetInformationIconViewDefaultHandler")]
			get {
				const string __id = "getInformationIconViewDefault.()Z";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
			// Setter for the same Java flag. In the signature (Z)V, Z is boolean and V is a void
			// return.
			[Register ("setInformationIconViewDefault", "(Z)V", "GetSetInformationIconViewDefault_ZHandler")]
			set {
				const string __id = "setInformationIconViewDefault.(Z)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The bool is stored as a JNI boolean in the single argument slot.
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for Jstracker.
		/// </summary>
		static Delegate? cb_getJstracker;
#pragma warning disable 0169
		static Delegate GetGetJstrackerHandler ()
		{
			if (cb_getJstracker == null)
				cb_getJstracker = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetJstracker);
			return cb_getJstracker;
		}

		static IntPtr n_GetJstracker (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// NewString builds a Java string local reference from the override's .NET string for
			// Java to own.
			return JNIEnv.NewString (__this.Jstracker);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getJstracker' and count(parameter)=0]"
		public virtual unsafe string? Jstracker {
			// Strings are copied rather than wrapped: JNIEnv.GetString with TransferLocalRef reads
			// the Java string into a .NET string and deletes the local reference, so later changes
			// on the Java side do not reach the returned value.
			[Register ("getJstracker", "()Ljava/lang/String;", "GetGetJstrackerHandler")]
			get {
				const string __id = "getJstracker.()Ljava/lang/String;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for Link.
		/// </summary>
		static Delegate? cb_getLink;
#pragma warning disable 0169
		static Delegate GetGetLinkHandler ()
		{
			if (cb_getLink == null)
				cb_getLink = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetLink);
			return cb_getLink;
		}

		static IntPtr n_GetLink (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Link);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getLink' and count(parameter)=0]"
		public virtual unsafe global::Com.Socdm.D.Adgeneration.Nativead.ADGLink? Link {
			// Returns Java getLink as an ADGLink wrapper taken over from the local reference.
			[Register ("getLink", "()Lcom/socdm/d/adgeneration/nativead/ADGLink;", "GetGetLinkHandler")]
			get {
				const string __id = "getLink.()Lcom/socdm/d/adgeneration/nativead/ADGLink;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGLink> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for MainImage.
		/// </summary>
		static Delegate? cb_getMainImage;
#pragma warning disable 0169
		static Delegate GetGetMainImageHandler ()
		{
			if (cb_getMainImage == null)
				cb_getMainImage = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetMainImage);
			return cb_getMainImage;
		}

		static IntPtr n_GetMainImage (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.MainImage);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getMainImage' and count(parameter)=0]"
		public virtual unsafe global::Com.Socdm.D.Adgeneration.Nativead.ADGImage? MainImage {
			// Returns Java getMainImage as ADGImage, in the same way as IconImage.
			[Register ("getMainImage", "()Lcom/socdm/d/adgeneration/nativead/ADGImage;", "GetGetMainImageHandler")]
			get {
				const string __id = "getMainImage.()Lcom/socdm/d/adgeneration/nativead/ADGImage;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGImage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Getter cache for MultiNativeAdBeacon. The setter has a separate cache named after its
		/// (Ljava/lang/String;)V signature.
		/// </summary>
		static Delegate? cb_getMultiNativeAdBeacon;
#pragma warning disable 0169
		static Delegate GetGetMultiNativeAdBeaconHandler ()
		{
			if (cb_getMultiNativeAdBeacon == null)
				cb_getMultiNativeAdBeacon = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetMultiNativeAdBeacon);
			return cb_getMultiNativeAdBeacon;
		}

		static IntPtr n_GetMultiNativeAdBeacon (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Turns the override's string into a new Java string local reference for the Java
			// caller.
			return JNIEnv.NewString (__this.MultiNativeAdBeacon);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter cache. Its delegate shape Action&lt;IntPtr, IntPtr, IntPtr&gt; takes the string
		/// as a raw reference.
		/// </summary>
		static Delegate? cb_setMultiNativeAdBeacon_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetMultiNativeAdBeacon_Ljava_lang_String_Handler ()
		{
			if (cb_setMultiNativeAdBeacon_Ljava_lang_String_ == null)
				cb_setMultiNativeAdBeacon_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetMultiNativeAdBeacon_Ljava_lang_String_);
			return cb_setMultiNativeAdBeacon_Ljava_lang_String_;
		}

		static void n_SetMultiNativeAdBeacon_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// DoNotTransfer because native_p0 belongs to Java's call frame. Only a .NET copy of
			// the text is handed on to the override.
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.MultiNativeAdBeacon = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getMultiNativeAdBeacon' and count(parameter)=0]"
		public virtual unsafe string? MultiNativeAdBeacon {
			// Reads the Java string into a .NET string and releases the local reference in the
			// same call.
			[Register ("getMultiNativeAdBeacon", "()Ljava/lang/String;", "GetGetMultiNativeAdBeaconHandler")]
			get {
				const string __id = "getMultiNativeAdBeacon.()Ljava/lang/String;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
			[Register ("setMultiNativeAdBeacon", "(Ljava/lang/String;)V", "GetSetMultiNativeAdBeacon_Ljava_lang_String_Handler")]
			set {
				// The Java string is made before the try so the finally deletes only a reference
				// that exists. The method ID is still looked up by the constant __id on the next
				// line.
				IntPtr native_value = JNIEnv.NewString (value);
				const string __id = "setMultiNativeAdBeacon.(Ljava/lang/String;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Deleting here keeps repeated sets from piling up local references on the
					// calling thread.
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for NativeAdType.
		/// </summary>
		static Delegate? cb_getNativeAdType;
#pragma warning disable 0169
		static Delegate GetGetNativeAdTypeHandler ()
		{
			if (cb_getNativeAdType == null)
				cb_getNativeAdType = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetNativeAdType);
			return cb_getNativeAdType;
		}

		static IntPtr n_GetNativeAdType (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.NativeAdType);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getNativeAdType' and count(parameter)=0]"
		public virtual unsafe global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdType? NativeAdType {
			// Returns Java getNativeAdType as an ADGNativeAdType wrapper. Comparisons should use
			// the wrapper's own members, because two reads may give different wrapper instances.
			[Register ("getNativeAdType", "()Lcom/socdm/d/adgeneration/nativead/ADGNativeAdType;", "GetGetNativeAdTypeHandler")]
			get {
				const string __id = "getNativeAdType.()Lcom/socdm/d/adgeneration/nativead/ADGNativeAdType;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for Optout.
		/// </summary>
		static Delegate? cb_getOptout;
#pragma warning disable 0169
		static Delegate GetGetOptoutHandler ()
		{
			if (cb_getOptout == null)
				cb_getOptout = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOptout);
			return cb_getOptout;
		}

		static IntPtr n_GetOptout (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Optout);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getOptout' and count(parameter)=0]"
		public virtual unsafe global::Com.Socdm.D.Adgeneration.Nativead.ADGData? Optout {
			// Returns Java getOptout as an ADGData wrapper.
			[Register ("getOptout", "()Lcom/socdm/d/adgeneration/nativead/ADGData;", "GetGetOptoutHandler")]
			get {
				const string __id = "getOptout.()Lcom/socdm/d/adgeneration/nativead/ADGData;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGData> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for Sponsored.
		/// </summary>
		static Delegate? cb_getSponsored;
#pragma warning disable 0169
		static Delegate GetGetSponsoredHandler ()
		{
			if (cb_getSponsored == null)
				cb_getSponsored = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSponsored);
			return cb_getSponsored;
		}

		static IntPtr n_GetSponsored (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Sponsored);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getSponsored' and count(parameter)=0]"
		public virtual unsafe global::Com.Socdm.D.Adgeneration.Nativead.ADGData? Sponsored {
			// Returns Java getSponsored as an ADGData wrapper.
			[Register ("getSponsored", "()Lcom/socdm/d/adgeneration/nativead/ADGData;", "GetGetSponsoredHandler")]
			get {
				const string __id = "getSponsored.()Lcom/socdm/d/adgeneration/nativead/ADGData;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGData> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for Title.
		/// </summary>
		static Delegate? cb_getTitle;
#pragma warning disable 0169
		static Delegate GetGetTitleHandler ()
		{
			if (cb_getTitle == null)
				cb_getTitle = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetTitle);
			return cb_getTitle;
		}

		static IntPtr n_GetTitle (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Title);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getTitle' and count(parameter)=0]"
		public virtual unsafe global::Com.Socdm.D.Adgeneration.Nativead.ADGTitle? Title {
			// Returns Java getTitle as an ADGTitle wrapper, a separate type from the ADGData
			// values.
			[Register ("getTitle", "()Lcom/socdm/d/adgeneration/nativead/ADGTitle;", "GetGetTitleHandler")]
			get {
				const string __id = "getTitle.()Lcom/socdm/d/adgeneration/nativead/ADGTitle;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGTitle> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Getter cache for TrackerViewableImp. The setter has its own cache below.
		/// </summary>
		static Delegate? cb_getTrackerViewableImp;
#pragma warning disable 0169
		static Delegate GetGetTrackerViewableImpHandler ()
		{
			if (cb_getTrackerViewableImp == null)
				cb_getTrackerViewableImp = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetTrackerViewableImp);
			return cb_getTrackerViewableImp;
		}

		static IntPtr n_GetTrackerViewableImp (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts the override's IList into a Java list local reference for the caller.
			return global::Android.Runtime.JavaList.ToLocalJniHandle (__this.TrackerViewableImp);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter cache, named after the (Ljava/util/ArrayList;)V signature it serves.
		/// </summary>
		static Delegate? cb_setTrackerViewableImp_Ljava_util_ArrayList_;
#pragma warning disable 0169
		static Delegate GetSetTrackerViewableImp_Ljava_util_ArrayList_Handler ()
		{
			if (cb_setTrackerViewableImp_Ljava_util_ArrayList_ == null)
				cb_setTrackerViewableImp_Ljava_util_ArrayList_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetTrackerViewableImp_Ljava_util_ArrayList_);
			return cb_setTrackerViewableImp_Ljava_util_ArrayList_;
		}

		static void n_SetTrackerViewableImp_Ljava_util_ArrayList_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps Java's ArrayList argument with DoNotTransfer, because the reference stays
			// owned by the Java caller.
			global::System.Collections.IList? p0 = global::Android.Runtime.JavaList.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.TrackerViewableImp = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getTrackerViewableImp' and count(parameter)=0]"
		public virtual unsafe global::System.Collections.IList? TrackerViewableImp {
			// Same ArrayList-to-IList wrapping as EventTrackers and Imptrackers.
			[Register ("getTrackerViewableImp", "()Ljava/util/ArrayList;", "GetGetTrackerViewableImpHandler")]
			get {
				const string __id = "getTrackerViewableImp.()Ljava/util/ArrayList;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Android.Runtime.JavaList.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
			[Register ("setTrackerViewableImp", "(Ljava/util/ArrayList;)V", "GetSetTrackerViewableImp_Ljava_util_ArrayList_Handler")]
			set {
				// The IList becomes a Java list local reference before the try, so the finally
				// releases only what was created.
				IntPtr native_value = global::Android.Runtime.JavaList.ToLocalJniHandle (value);
				const string __id = "setTrackerViewableImp.(Ljava/util/ArrayList;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Delete the local reference, then keep value alive until this point so its
					// handle stays valid for the whole Java call.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for Ver.
		/// </summary>
		static Delegate? cb_getVer;
#pragma warning disable 0169
		static Delegate GetGetVerHandler ()
		{
			if (cb_getVer == null)
				cb_getVer = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetVer);
			return cb_getVer;
		}

		static IntPtr n_GetVer (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Ver);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getVer' and count(parameter)=0]"
		public virtual unsafe global::Java.Lang.Integer? Ver {
			// Java returns a boxed Integer (signature ()Ljava/lang/Integer;), so a null Java
			// result gives null rather than 0. Read the number with IntValue() after a null check.
			[Register ("getVer", "()Ljava/lang/Integer;", "GetGetVerHandler")]
			get {
				const string __id = "getVer.()Ljava/lang/Integer;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Integer> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for Video.
		/// </summary>
		static Delegate? cb_getVideo;
#pragma warning disable 0169
		static Delegate GetGetVideoHandler ()
		{
			if (cb_getVideo == null)
				cb_getVideo = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetVideo);
			return cb_getVideo;
		}

		static IntPtr n_GetVideo (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Video);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='getVideo' and count(parameter)=0]"
		public virtual unsafe global::Com.Socdm.D.Adgeneration.Nativead.ADGVideo? Video {
			// Returns Java getVideo as an ADGVideo wrapper taken over from the local reference.
			[Register ("getVideo", "()Lcom/socdm/d/adgeneration/nativead/ADGVideo;", "GetGetVideoHandler")]
			get {
				const string __id = "getVideo.()Lcom/socdm/d/adgeneration/nativead/ADGVideo;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGVideo> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate cache for the no-argument void method callClickTracker.
		/// </summary>
		static Delegate? cb_callClickTracker;
#pragma warning disable 0169
		static Delegate GetCallClickTrackerHandler ()
		{
			if (cb_callClickTracker == null)
				cb_callClickTracker = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_CallClickTracker);
			return cb_callClickTracker;
		}

		static void n_CallClickTracker (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Forwards Java's call to the possibly overridden managed CallClickTracker. Nothing is
			// returned, so no reference is created.
			__this.CallClickTracker ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='callClickTracker' and count(parameter)=0]"
		[Register ("callClickTracker", "()V", "GetCallClickTrackerHandler")]
		public virtual unsafe void CallClickTracker ()
		{
			// ()V is no parameters and a void return. Without arguments, null is passed for the
			// argument pointer.
			const string __id = "callClickTracker.()V";
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for CallJstracker, named with its Context signature so that further
		/// overloads would get distinct caches.
		/// </summary>
		static Delegate? cb_callJstracker_Landroid_content_Context_;
#pragma warning disable 0169
		static Delegate GetCallJstracker_Landroid_content_Context_Handler ()
		{
			if (cb_callJstracker_Landroid_content_Context_ == null)
				cb_callJstracker_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_CallJstracker_Landroid_content_Context_);
			return cb_callJstracker_Landroid_content_Context_;
		}

		static void n_CallJstracker_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the Context Java passes, borrowing rather than owning it with DoNotTransfer,
			// before calling the managed override.
			global::Android.Content.Context? p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.CallJstracker (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='callJstracker' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("callJstracker", "(Landroid/content/Context;)V", "GetCallJstracker_Landroid_content_Context_Handler")]
		public virtual unsafe void CallJstracker (global::Android.Content.Context? p0)
		{
			const string __id = "callJstracker.(Landroid/content/Context;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null Context crosses as a null Java reference. The wrapper is kept alive in
				// the finally until the call returns.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate cache for callOnClick.
		/// </summary>
		static Delegate? cb_callOnClick;
#pragma warning disable 0169
		static Delegate GetCallOnClickHandler ()
		{
			if (cb_callOnClick == null)
				cb_callOnClick = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_CallOnClick);
			return cb_callOnClick;
		}

		static void n_CallOnClick (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Forwards to the possibly overridden CallOnClick.
			__this.CallOnClick ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='callOnClick' and count(parameter)=0]"
		[Register ("callOnClick", "()V", "GetCallOnClickHandler")]
		public virtual unsafe void CallOnClick ()
		{
			// Calls Java callOnClick with no arguments. The call is virtual, so a managed
			// subclass's override is reached except when the runtime uses the non-virtual path
			// described at ThresholdClass.
			const string __id = "callOnClick.()V";
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='callTrackers' and count(parameter)=1 and parameter[1][@type='java.util.List']]"
		[Register ("callTrackers", "(Ljava/util/List;)V", "")]
		public static unsafe void CallTrackers (global::System.Collections.IList? p0)
		{
			// The Register attribute gives an empty handler name because static methods cannot be
			// overridden. Java never calls back into managed code for them, so there is no cb_
			// field or n_ method. The IList is turned into a Java list local reference before the
			// try.
			IntPtr native_p0 = global::Android.Runtime.JavaList.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				// Static dispatch goes through StaticMethods on the class, with no instance. The
				// Java parameter is java.util.List, so any Java list reference is accepted here.
				_members.StaticMethods.InvokeVoidMethod ("callTrackers.(Ljava/util/List;)V", __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='callTrackers' and count(parameter)=2 and parameter[1][@type='java.util.List'] and parameter[2][@type='boolean']]"
		[Register ("callTrackers", "(Ljava/util/List;Z)V", "")]
		public static unsafe void CallTrackers (global::System.Collections.IList? p0, bool p1)
		{
			// Same conversion as the one-argument overload. The extra bool fills the second slot
			// of the (Ljava/util/List;Z)V call.
			IntPtr native_p0 = global::Android.Runtime.JavaList.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (p1);
				// Overloads are told apart only by their signature keys:
				// "callTrackers.(Ljava/util/List;)V" versus "callTrackers.(Ljava/util/List;Z)V".
				_members.StaticMethods.InvokeVoidMethod ("callTrackers.(Ljava/util/List;Z)V", __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate cache for canLoadMedia, shaped Func&lt;IntPtr, IntPtr, bool&gt; for the boolean
		/// result.
		/// </summary>
		static Delegate? cb_canLoadMedia;
#pragma warning disable 0169
		static Delegate GetCanLoadMediaHandler ()
		{
			if (cb_canLoadMedia == null)
				cb_canLoadMedia = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_CanLoadMedia);
			return cb_canLoadMedia;
		}

		static bool n_CanLoadMedia (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the override's bool straight back to Java.
			return __this.CanLoadMedia ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='canLoadMedia' and count(parameter)=0]"
		[Register ("canLoadMedia", "()Z", "GetCanLoadMediaHandler")]
		public virtual unsafe bool CanLoadMedia ()
		{
			const string __id = "canLoadMedia.()Z";
			try {
				// InvokeVirtualBooleanMethod gives the Java jboolean as a .NET bool, with no
				// reference to release.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for initNativeDisplayMeasurement.
		/// </summary>
		static Delegate? cb_initNativeDisplayMeasurement_Landroid_content_Context_;
#pragma warning disable 0169
		static Delegate GetInitNativeDisplayMeasurement_Landroid_content_Context_Handler ()
		{
			if (cb_initNativeDisplayMeasurement_Landroid_content_Context_ == null)
				cb_initNativeDisplayMeasurement_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_InitNativeDisplayMeasurement_Landroid_content_Context_);
			return cb_initNativeDisplayMeasurement_Landroid_content_Context_;
		}

		static void n_InitNativeDisplayMeasurement_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Content.Context? p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Borrows the Context reference with DoNotTransfer and passes it to the managed
			// override.
			__this.InitNativeDisplayMeasurement (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='initNativeDisplayMeasurement' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("initNativeDisplayMeasurement", "(Landroid/content/Context;)V", "GetInitNativeDisplayMeasurement_Landroid_content_Context_Handler")]
		public virtual unsafe void InitNativeDisplayMeasurement (global::Android.Content.Context? p0)
		{
			// Passes the Context as its raw handle, or IntPtr.Zero when it is null. The finally
			// keeps the wrapper alive until Java returns.
			const string __id = "initNativeDisplayMeasurement.(Landroid/content/Context;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate? cb_setClickEvent_Landroid_content_Context_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAdOnClickListener_;
#pragma warning disable 0169
		/// <summary>
		/// The three-argument setClickEvent gets its own cache and handler, with names built from
		/// the full parameter signature so they cannot clash with the one-argument overload's
		/// names.
		/// </summary>
		static Delegate GetSetClickEvent_Landroid_content_Context_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAdOnClickListener_Handler ()
		{
			if (cb_setClickEvent_Landroid_content_Context_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAdOnClickListener_ == null)
				cb_setClickEvent_Landroid_content_Context_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAdOnClickListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_SetClickEvent_Landroid_content_Context_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAdOnClickListener_);
			return cb_setClickEvent_Landroid_content_Context_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAdOnClickListener_;
		}

		/// <summary>
		/// Java passes three references that it still owns. Each is wrapped with DoNotTransfer, and
		/// one passed as null arrives as null, before the managed SetClickEvent override is called.
		/// </summary>
		static void n_SetClickEvent_Landroid_content_Context_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAdOnClickListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Content.Context? p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.View? p1 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdOnClickListener? p2 = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdOnClickListener> (native_p2, JniHandleOwnership.DoNotTransfer);
			__this.SetClickEvent (p0, p1, p2);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='setClickEvent' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.view.View'] and parameter[3][@type='com.socdm.d.adgeneration.nativead.ADGNativeAdOnClickListener']]"
		[Register ("setClickEvent", "(Landroid/content/Context;Landroid/view/View;Lcom/socdm/d/adgeneration/nativead/ADGNativeAdOnClickListener;)V", "GetSetClickEvent_Landroid_content_Context_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAdOnClickListener_Handler")]
		public virtual unsafe void SetClickEvent (global::Android.Content.Context? p0, global::Android.Views.View? p1, global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAdOnClickListener? p2)
		{
			const string __id = "setClickEvent.(Landroid/content/Context;Landroid/view/View;Lcom/socdm/d/adgeneration/nativead/ADGNativeAdOnClickListener;)V";
			try {
				// Three slots, in the order Context, View, listener, matching the signature.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				// Each null argument becomes IntPtr.Zero independently, so any combination of
				// nulls reaches Java as null references.
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : p2.Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// All three wrappers stay reachable until Java returns, so none of their handles
				// is released mid-call.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
				global::System.GC.KeepAlive (p2);
			}
		}

		/// <summary>
		/// Cache for the one-argument setClickEvent(View) overload.
		/// </summary>
		static Delegate? cb_setClickEvent_Landroid_view_View_;
#pragma warning disable 0169
		static Delegate GetSetClickEvent_Landroid_view_View_Handler ()
		{
			if (cb_setClickEvent_Landroid_view_View_ == null)
				cb_setClickEvent_Landroid_view_View_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetClickEvent_Landroid_view_View_);
			return cb_setClickEvent_Landroid_view_View_;
		}

		static void n_SetClickEvent_Landroid_view_View_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Views.View? p0 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the View with DoNotTransfer and hands it to the managed one-argument override.
			__this.SetClickEvent (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='setClickEvent' and count(parameter)=1 and parameter[1][@type='android.view.View']]"
		[Register ("setClickEvent", "(Landroid/view/View;)V", "GetSetClickEvent_Landroid_view_View_Handler")]
		public virtual unsafe void SetClickEvent (global::Android.Views.View? p0)
		{
			// Key "setClickEvent.(Landroid/view/View;)V" picks the one-argument overload. The
			// three-argument key differs only in its parameter list.
			const string __id = "setClickEvent.(Landroid/view/View;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate cache for stop.
		/// </summary>
		static Delegate? cb_stop;
#pragma warning disable 0169
		static Delegate GetStopHandler ()
		{
			if (cb_stop == null)
				cb_stop = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Stop);
			return cb_stop;
		}

		static void n_Stop (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Forwards Java's stop call to the possibly overridden managed Stop.
			__this.Stop ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration.nativead']/class[@name='ADGNativeAd']/method[@name='stop' and count(parameter)=0]"
		[Register ("stop", "()V", "GetStopHandler")]
		public virtual unsafe void Stop ()
		{
			// ()V means no arguments and no result. The Java call is made through the same virtual
			// dispatch as the other void methods.
			const string __id = "stop.()V";
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

	}
}

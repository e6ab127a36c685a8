/*
 * Lets C# code use the Java Android view class com/socdm/d/adgeneration/ADG and its nested Java
 * enum AdFrameSize through JNI, and lets C# subclasses override ADG's members. Most members follow
 * one path: look up a JNI method ID and cache it in a static field, pack the arguments into JValue
 * slots (new Java strings, or the handles of existing wrappers), call into Java, then turn the
 * returned reference back into a managed string or wrapper and release any temporary references.
 * Calls in the other direction come from Java when a managed subclass exists. For each overridable
 * member the runtime asks a Get...Handler method for a cached delegate over an n_ method, which
 * wraps the raw handles and invokes the virtual C# member. The state shared across members is the
 * static _members peer table, the ID fields and the delegate fields, each filled lazily on first
 * use and then reused for the life of the process.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Socdm.D.Adgeneration {

	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/ADG", DoNotGenerateAcw=true)]
	public partial class ADG : global::Android.Widget.FrameLayout, global::Com.Socdm.D.Adgeneration.Observer.ISubject {
		/// <summary>
		/// Raw JNI handle of the Java ADG class, read from the peer table. Each GetMethodID below
		/// resolves against it, and `new` hides FrameLayout's class_ref so lookups here never
		/// target the base class.
		/// </summary>
		internal static new global::System.IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returns ADG's own peer table, so the runtime resolves ADG members against the ADG Java
		/// class and its signatures rather than against FrameLayout's.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Java class handed to every CallNonvirtual* call in ADG. A nonvirtual call against it
		/// runs ADG's own Java body even when the object is an instance of a Java subclass that
		/// overrides the method.
		/// </summary>
		protected override global::System.IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Compared with GetType() at each ADG call site. For a plain ADG the call is a normal
		/// virtual JNI call. For a managed subclass it is nonvirtual, because the Java subclass
		/// routes an overridden method back to the managed override, and a virtual call made from
		/// base code would re-enter that override without end.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java ADG that already exists. The runtime uses this constructor from GetObject
		/// when Java hands over an instance that has no managed wrapper yet, and transfer says
		/// whether the wrapper takes ownership of javaReference or only borrows it.
		/// </summary>
		protected ADG (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Peer table shared by all ADG members. The class name must match the Register attribute
		/// exactly, because a mismatch shows up only at runtime, when the first JNI lookup fails.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members =new global::Android.Runtime.XAPeerMembers ("com/socdm/d/adgeneration/ADG", typeof (global::Com.Socdm.D.Adgeneration.ADG));
		[global::Android.Runtime.Register ("com/socdm/d/adgeneration/ADG$AdFrameSize", DoNotGenerateAcw=true)]
		public sealed partial class AdFrameSize : global::Java.Lang.Enum {
			/// <summary>
			/// AdFrameSize wraps the Java enum ADG$AdFrameSize: its constants are read as Java
			/// static fields, and SetSize, ValueOf and Values hand back wrappers over Java-owned
			/// instances. The enum has its own class handle because it is a separate Java class,
			/// and getHeight, setSize, valueOf and values are resolved against it rather than
			/// against ADG.
			/// </summary>
			internal static new global::System.IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Points the runtime at the enum's own peer table instead of the one for
			/// Java.Lang.Enum.
			/// </summary>
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Part of the peer contract; since the enum is sealed, none of its members below
			/// consult it for dispatch.
			/// </summary>
			protected override global::System.IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// Managed type that pairs with ThresholdClass for the runtime's own bookkeeping.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Internal, so callers cannot build constants themselves; instances only appear when
			/// GetObject wraps a handle that Java returned.
			/// </summary>
			internal AdFrameSize (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Peer table for the nested class. The '$' is how JNI writes the name of a nested Java
			/// class.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members =new global::Android.Runtime.XAPeerMembers ("com/socdm/d/adgeneration/ADG$AdFrameSize", typeof (global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize));
			/// <summary>
			/// Each read asks Java for the static field FREE. The lookup key joins the field name
			/// and its JNI type signature with a dot, and TransferLocalRef makes the wrapper take
			/// over the returned local reference. Nothing is cached, so every read costs one JNI
			/// field access.
			/// </summary>
			[global::Android.Runtime.Register ("FREE")]
			public static global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize Free {
				get {
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize> (_members.StaticFields.GetObjectValue ("FREE.Lcom/socdm/d/adgeneration/ADG$AdFrameSize;").Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				}
			}
			/// <summary>
			/// Same static-field lookup as Free, for LARGE; a misspelled name or signature here
			/// would fail only when the property is first read.
			/// </summary>
			[global::Android.Runtime.Register ("LARGE")]
			public static global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize Large {
				get {
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize> (_members.StaticFields.GetObjectValue ("LARGE.Lcom/socdm/d/adgeneration/ADG$AdFrameSize;").Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				}
			}
			/// <summary>
			/// Reads the RECT constant along the same path, yielding a wrapper over the Java
			/// constant rather than a managed copy of it.
			/// </summary>
			[global::Android.Runtime.Register ("RECT")]
			public static global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize Rect {
				get {
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize> (_members.StaticFields.GetObjectValue ("RECT.Lcom/socdm/d/adgeneration/ADG$AdFrameSize;").Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				}
			}
			/// <summary>
			/// Reads SP; the signature half of the key must name ADG$AdFrameSize, or Java reports
			/// that no such field exists.
			/// </summary>
			[global::Android.Runtime.Register ("SP")]
			public static global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize Sp {
				get {
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize> (_members.StaticFields.GetObjectValue ("SP.Lcom/socdm/d/adgeneration/ADG$AdFrameSize;").Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				}
			}
			/// <summary>
			/// Reads TABLET the same way. Each property read repeats the JNI field access.
			/// </summary>
			[global::Android.Runtime.Register ("TABLET")]
			public static global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize Tablet {
				get {
					return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize> (_members.StaticFields.GetObjectValue ("TABLET.Lcom/socdm/d/adgeneration/ADG$AdFrameSize;").Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Method ID for getHeight, zero until Height is first read.
			/// </summary>
			static IntPtr id_getHeight;
			/// <summary>
			/// Calls getHeight directly with CallIntMethod. The ThresholdType check used throughout
			/// ADG is absent because the sealed enum cannot be overridden from managed code.
			/// </summary>
			public unsafe int Height {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG.AdFrameSize']/method[@name='getHeight' and count(parameter)=0]"
				[Register ("getHeight", "()I", "")]
				get {
					// The first read pays for GetMethodID; later reads reuse the stored ID.
					if (id_getHeight == IntPtr.Zero)
						id_getHeight = JNIEnv.GetMethodID (class_ref, "getHeight", "()I");
					try {
						// An int result needs no handle conversion and leaves no local reference
						// to release.
						return JNIEnv.CallIntMethod (Handle, id_getHeight);
					} finally {
					}
				}
			}

			/// <summary>
			/// Method ID for getWidth, filled on first use.
			/// </summary>
			static IntPtr id_getWidth;
			/// <summary>
			/// Mirrors Height: a live JNI call on every read, returning the Java int unchanged.
			/// </summary>
			public unsafe int Width {
				// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG.AdFrameSize']/method[@name='getWidth' and count(parameter)=0]"
				[Register ("getWidth", "()I", "")]
				get {
					// Lazy lookup; a wrong name or signature here surfaces as a Java exception on
					// the first access.
					if (id_getWidth == IntPtr.Zero)
						id_getWidth = JNIEnv.GetMethodID (class_ref, "getWidth", "()I");
					try {
						// The value comes straight from the Java object at the moment of the call;
						// no managed copy is kept.
						return JNIEnv.CallIntMethod (Handle, id_getWidth);
					} finally {
					}
				}
			}

			/// <summary>
			/// Method ID for setSize(int, int). Its signature also declares an ADG$AdFrameSize
			/// return value, which the method below wraps.
			/// </summary>
			static IntPtr id_setSize_II;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG.AdFrameSize']/method[@name='setSize' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
			[Register ("setSize", "(II)Lcom/socdm/d/adgeneration/ADG$AdFrameSize;", "")]
			public unsafe global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize SetSize (int p0, int p1)
			{
				// Resolved against the enum's own class handle, so it finds the instance method
				// declared on ADG$AdFrameSize.
				if (id_setSize_II == IntPtr.Zero)
					id_setSize_II = JNIEnv.GetMethodID (class_ref, "setSize", "(II)Lcom/socdm/d/adgeneration/ADG$AdFrameSize;");
				try {
					// Two stack slots hold the ints in the order p0, p1 to match the (II)
					// signature. Which of them Java treats as width and which as height is decided
					// by the Java method; the wrapper only preserves the order. The buffer lives
					// only for this call.
					JValue* __args = stackalloc JValue [2];
					__args [0] = new JValue (p0);
					__args [1] = new JValue (p1);
					// Casting to Java.Lang.Object selects the base Handle. The result is whichever
					// AdFrameSize object Java returns, wrapped with TransferLocalRef; a Java null
					// becomes a managed null.
					global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize __ret = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_setSize_II, __args), JniHandleOwnership.TransferLocalRef);
					return __ret;
				} finally {
				}
			}

			/// <summary>
			/// Static method ID for valueOf(String).
			/// </summary>
			static IntPtr id_valueOf_Ljava_lang_String_;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG.AdFrameSize']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/socdm/d/adgeneration/ADG$AdFrameSize;", "")]
			public static unsafe global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize ValueOf (string p0)
			{
				// GetStaticMethodID, not GetMethodID, because valueOf belongs to the class and is
				// called without an instance.
				if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
					id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/socdm/d/adgeneration/ADG$AdFrameSize;");
				// Copies p0 into a new Java string; its local reference has to be released below.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_p0);
					// Called on the class handle. For the name "FREE" this yields the same Java
					// constant that the Free property reads, while Java's Enum.valueOf throws for
					// a name that matches no constant.
					global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize __ret = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize> (JNIEnv.CallStaticObjectMethod  (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
					return __ret;
				} finally {
					// Runs whether or not valueOf threw, so the temporary string reference never
					// outlives the call.
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			/// <summary>
			/// Static method ID for values().
			/// </summary>
			static IntPtr id_values;
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG.AdFrameSize']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/socdm/d/adgeneration/ADG$AdFrameSize;", "")]
			public static unsafe global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize[] Values ()
			{
				// Looked up once against the enum class; values takes no arguments, so no JValue
				// buffer is built.
				if (id_values == IntPtr.Zero)
					id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/socdm/d/adgeneration/ADG$AdFrameSize;");
				try {
					// GetArray takes over the returned Java array reference and builds a managed
					// array of wrappers in the order Java's values() yields the constants, which
					// is their declaration order.
					return (global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod  (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize));
				} finally {
				}
			}

		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG']/constructor[@name='ADG' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe ADG (global::Android.Content.Context p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle means this wrapper is already bound to a Java object, for example
			// one created from the Java side, so a second Java instance is not created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// One stack slot for the Context argument of the (Context)V constructor.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context is sent as a Java null; whether the Java constructor accepts that
				// is up to it.
				__args [0] = new JniArgumentValue (((object) p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Passing GetType() lets the runtime instantiate the Java class that stands for a
				// managed subclass instead of plain ADG, so Java can reach the subclass's
				// overrides.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", GetType (), __args);
				// Binds the wrapper to the new object before construction finishes, so a call from
				// the Java constructor into an overridden member already finds its managed peer.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Completes construction and registers the managed–Java pair. It must come after
				// SetHandle and use the same signature and arguments as the start call.
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			} finally {
				// Keeps the context wrapper alive until the JNI work is done, so a finalizer
				// cannot release its handle mid-call.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate that backs the Java getAdListener when a managed subclass is registered; null
		/// until first requested.
		/// </summary>
		static Delegate cb_getAdListener;
#pragma warning disable 0169
		/// <summary>
		/// Named by the Register attribute on the AdListener getter. The runtime calls this while
		/// registering a subclass's native methods, and the delegate it returns becomes the
		/// implementation Java sees.
		/// </summary>
		static Delegate GetGetAdListenerHandler ()
		{
			// CreateDelegate wraps n_GetAdListener so that a managed exception is passed back to
			// Java instead of escaping across the native boundary. The delegate is built once, and
			// storing it in a static field keeps it from being collected.
			if (cb_getAdListener == null)
				cb_getAdListener = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetAdListener);
			return cb_getAdListener;
		}

		/// <summary>
		/// Java-to-managed entry point: receives the raw JNI environment and the Java object and
		/// returns a JNI reference.
		/// </summary>
		static IntPtr n_GetAdListener (IntPtr jnienv, IntPtr native__this)
		{
			// Borrows native__this with DoNotTransfer. The reference belongs to the Java caller
			// and is valid only during this call.
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Goes through the virtual AdListener, so a subclass override runs, then returns a new
			// local reference that the Java caller owns.
			return JNIEnv.ToLocalJniHandle (__this.AdListener);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate that backs setAdListener for managed subclasses.
		/// </summary>
		static Delegate cb_setAdListener_Lcom_socdm_d_adgeneration_ADGListener_;
#pragma warning disable 0169
		/// <summary>
		/// Referenced from the setter's Register attribute; created lazily, like the getter's
		/// handler.
		/// </summary>
		static Delegate GetSetAdListener_Lcom_socdm_d_adgeneration_ADGListener_Handler ()
		{
			if (cb_setAdListener_Lcom_socdm_d_adgeneration_ADGListener_ == null)
				cb_setAdListener_Lcom_socdm_d_adgeneration_ADGListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetAdListener_Lcom_socdm_d_adgeneration_ADGListener_);
			return cb_setAdListener_Lcom_socdm_d_adgeneration_ADGListener_;
		}

		/// <summary>
		/// Receives the listener as a raw handle alongside the target object.
		/// </summary>
		static void n_SetAdListener_Lcom_socdm_d_adgeneration_ADGListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// The listener handle is borrowed, not owned, so the wrapper does not delete it; a
			// Java null yields a managed null.
			global::Com.Socdm.D.Adgeneration.ADGListener p0 = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGListener> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Assigning through the property reaches the managed setter, which may be a subclass
			// override.
			__this.AdListener = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// ID for the Java getter; the getter and the setter each cache their own ID.
		/// </summary>
		static IntPtr id_getAdListener;
		/// <summary>
		/// ID for setAdListener, looked up on the first assignment.
		/// </summary>
		static IntPtr id_setAdListener_Lcom_socdm_d_adgeneration_ADGListener_;
		/// <summary>
		/// Reads and writes go to the Java object every time; ADG keeps no managed copy of the
		/// listener.
		/// </summary>
		public virtual unsafe global::Com.Socdm.D.Adgeneration.ADGListener AdListener {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG']/method[@name='getAdListener' and count(parameter)=0]"
			[Register ("getAdListener", "()Lcom/socdm/d/adgeneration/ADGListener;", "GetGetAdListenerHandler")]
			get {
				// On the first read the ID is resolved against ADG's class handle, which also
				// serves objects of a Java subclass.
				if (id_getAdListener == IntPtr.Zero)
					id_getAdListener = JNIEnv.GetMethodID (class_ref, "getAdListener", "()Lcom/socdm/d/adgeneration/ADGListener;");
				try {

					// A plain ADG gets a virtual call. A managed subclass gets the nonvirtual call
					// against ThresholdClass, which reaches ADG's own getter.
					if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
						return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGListener> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getAdListener), JniHandleOwnership.TransferLocalRef);
					else
						return global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGListener> (JNIEnv.CallNonvirtualObjectMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_getAdListener), JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG']/method[@name='setAdListener' and count(parameter)=1 and parameter[1][@type='com.socdm.d.adgeneration.ADGListener']]"
			[Register ("setAdListener", "(Lcom/socdm/d/adgeneration/ADGListener;)V", "GetSetAdListener_Lcom_socdm_d_adgeneration_ADGListener_Handler")]
			set {
				if (id_setAdListener_Lcom_socdm_d_adgeneration_ADGListener_ == IntPtr.Zero)
					id_setAdListener_Lcom_socdm_d_adgeneration_ADGListener_ = JNIEnv.GetMethodID (class_ref, "setAdListener", "(Lcom/socdm/d/adgeneration/ADGListener;)V");
				try {
					JValue* __args = stackalloc JValue [1];
					// A null value goes to Java as a null reference; otherwise the listener's
					// handle is sent, so the listener has to be a Java-backed object.
					__args [0] = new JValue ((object) value == null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);

					if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setAdListener_Lcom_socdm_d_adgeneration_ADGListener_, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setAdListener_Lcom_socdm_d_adgeneration_ADGListener_, __args);
				} finally {
					// Keeps the listener wrapper alive until Java has received its handle.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate that backs getBeacon for managed subclasses.
		/// </summary>
		static Delegate cb_getBeacon;
#pragma warning disable 0169
		/// <summary>
		/// Returned to the runtime through the Beacon getter's Register attribute.
		/// </summary>
		static Delegate GetGetBeaconHandler ()
		{
			if (cb_getBeacon == null)
				cb_getBeacon = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetBeacon);
			return cb_getBeacon;
		}

		/// <summary>
		/// Java calls this when a managed subclass overrides Beacon.
		/// </summary>
		static IntPtr n_GetBeacon (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Converts the managed string into a new Java string reference that the Java caller
			// takes over.
			return JNIEnv.NewString (__this.Beacon);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for getBeacon. No setter is bound, so the property is read-only on both sides.
		/// </summary>
		static IntPtr id_getBeacon;
		/// <summary>
		/// Each read fetches a fresh string from Java; nothing is cached on the managed side.
		/// </summary>
		public virtual unsafe string Beacon {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG']/method[@name='getBeacon' and count(parameter)=0]"
			[Register ("getBeacon", "()Ljava/lang/String;", "GetGetBeaconHandler")]
			get {
				// Lazy lookup on the first read.
				if (id_getBeacon == IntPtr.Zero)
					id_getBeacon = JNIEnv.GetMethodID (class_ref, "getBeacon", "()Ljava/lang/String;");
				try {

					// GetString copies the Java string into a managed one and, with
					// TransferLocalRef, deletes the local reference afterwards; a Java null
					// becomes a managed null.
					if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
						return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getBeacon), JniHandleOwnership.TransferLocalRef);
					else
						return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_getBeacon), JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate that backs isEnableSound when a subclass overrides the getter.
		/// </summary>
		static Delegate cb_isEnableSound;
#pragma warning disable 0169
		/// <summary>
		/// Handler for the getter's Register attribute; the cast fixes the delegate to a shape that
		/// returns a bool.
		/// </summary>
		static Delegate GetIsEnableSoundHandler ()
		{
			if (cb_isEnableSound == null)
				cb_isEnableSound = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsEnableSound);
			return cb_isEnableSound;
		}

		/// <summary>
		/// Returns the managed value, which the marshalling layer turns into a JNI boolean; no
		/// handle is involved.
		/// </summary>
		static bool n_IsEnableSound (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.EnableSound;
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate that backs setEnableSound(boolean).
		/// </summary>
		static Delegate cb_setEnableSound_Z;
#pragma warning disable 0169
		/// <summary>
		/// Handler named in the setter's Register attribute; created once, then reused.
		/// </summary>
		static Delegate GetSetEnableSound_ZHandler ()
		{
			if (cb_setEnableSound_Z == null)
				cb_setEnableSound_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetEnableSound_Z);
			return cb_setEnableSound_Z;
		}

		/// <summary>
		/// The Java boolean arrives already converted to a C# bool.
		/// </summary>
		static void n_SetEnableSound_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Routes through the virtual setter so that a subclass override sees the value.
			__this.EnableSound = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Getter ID; Java names the getter isEnableSound rather than getEnableSound.
		/// </summary>
		static IntPtr id_isEnableSound;
		/// <summary>
		/// Setter ID for setEnableSound(boolean).
		/// </summary>
		static IntPtr id_setEnableSound_Z;
		/// <summary>
		/// Joins the Java methods isEnableSound and setEnableSound into one C# property. The flag
		/// itself lives in the Java object, so a value set from Java code is visible here too.
		/// </summary>
		public virtual unsafe bool EnableSound {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG']/method[@name='isEnableSound' and count(parameter)=0]"
			[Register ("isEnableSound", "()Z", "GetIsEnableSoundHandler")]
			get {
				// Resolves the ()Z method once.
				if (id_isEnableSound == IntPtr.Zero)
					id_isEnableSound = JNIEnv.GetMethodID (class_ref, "isEnableSound", "()Z");
				try {

					// Virtual for a plain ADG, nonvirtual for subclasses, as elsewhere in ADG.
					if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_isEnableSound);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_isEnableSound);
				} finally {
				}
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG']/method[@name='setEnableSound' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setEnableSound", "(Z)V", "GetSetEnableSound_ZHandler")]
			set {
				// Lazy lookup of the (Z)V setter.
				if (id_setEnableSound_Z == IntPtr.Zero)
					id_setEnableSound_Z = JNIEnv.GetMethodID (class_ref, "setEnableSound", "(Z)V");
				try {
					JValue* __args = stackalloc JValue [1];
					// The JValue carries the bool as a JNI boolean.
					__args [0] = new JValue (value);

					// Same dispatch split; the nonvirtual branch stops a subclass setter that
					// calls base from looping back into itself.
					if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setEnableSound_Z, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setEnableSound_Z, __args);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate that backs isEnableTestMode for managed subclasses.
		/// </summary>
		static Delegate cb_isEnableTestMode;
#pragma warning disable 0169
		/// <summary>
		/// Creates the getter delegate on first request and caches it.
		/// </summary>
		static Delegate GetIsEnableTestModeHandler ()
		{
			if (cb_isEnableTestMode == null)
				cb_isEnableTestMode = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsEnableTestMode);
			return cb_isEnableTestMode;
		}

		/// <summary>
		/// Java-side entry point for the overridden getter.
		/// </summary>
		static bool n_IsEnableTestMode (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Returns the result of the virtual property, so Java sees the override's answer.
			return __this.EnableTestMode;
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate that backs setEnableTestMode(boolean).
		/// </summary>
		static Delegate cb_setEnableTestMode_Z;
#pragma warning disable 0169
		/// <summary>
		/// Creates the setter delegate once.
		/// </summary>
		static Delegate GetSetEnableTestMode_ZHandler ()
		{
			if (cb_setEnableTestMode_Z == null)
				cb_setEnableTestMode_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetEnableTestMode_Z);
			return cb_setEnableTestMode_Z;
		}

		/// <summary>
		/// Receives the bool already converted from Java.
		/// </summary>
		static void n_SetEnableTestMode_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Hands the value to the managed setter, which may be overridden.
			__this.EnableTestMode = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Getter method ID, zero until first use.
		/// </summary>
		static IntPtr id_isEnableTestMode;
		/// <summary>
		/// Setter method ID, zero until first use.
		/// </summary>
		static IntPtr id_setEnableTestMode_Z;
		/// <summary>
		/// Wraps isEnableTestMode and setEnableTestMode. Every read asks Java, so the property
		/// reflects changes made on the Java side.
		/// </summary>
		public virtual unsafe bool EnableTestMode {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG']/method[@name='isEnableTestMode' and count(parameter)=0]"
			[Register ("isEnableTestMode", "()Z", "GetIsEnableTestModeHandler")]
			get {
				// Resolved once, on the first read.
				if (id_isEnableTestMode == IntPtr.Zero)
					id_isEnableTestMode = JNIEnv.GetMethodID (class_ref, "isEnableTestMode", "()Z");
				try {

					// The threshold check chooses between virtual and nonvirtual dispatch.
					if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_isEnableTestMode);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_isEnableTestMode);
				} finally {
				}
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG']/method[@name='setEnableTestMode' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setEnableTestMode", "(Z)V", "GetSetEnableTestMode_ZHandler")]
			set {
				// Resolved once, on the first write.
				if (id_setEnableTestMode_Z == IntPtr.Zero)
					id_setEnableTestMode_Z = JNIEnv.GetMethodID (class_ref, "setEnableTestMode", "(Z)V");
				try {
					JValue* __args = stackalloc JValue [1];
					// A single boolean argument for the (Z)V signature.
					__args [0] = new JValue (value);

					// The same virtual/nonvirtual split as in the getter.
					if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setEnableTestMode_Z, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setEnableTestMode_Z, __args);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate that backs hasOwnInterstitialTemplate for managed subclasses.
		/// </summary>
		static Delegate cb_hasOwnInterstitialTemplate;
#pragma warning disable 0169
		/// <summary>
		/// Returned through the getter's Register attribute.
		/// </summary>
		static Delegate GetHasOwnInterstitialTemplateHandler ()
		{
			if (cb_hasOwnInterstitialTemplate == null)
				cb_hasOwnInterstitialTemplate = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_HasOwnInterstitialTemplate);
			return cb_hasOwnInterstitialTemplate;
		}

		/// <summary>
		/// Called by Java when a subclass overrides the property.
		/// </summary>
		static bool n_HasOwnInterstitialTemplate (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Evaluates the managed getter, which may be overridden.
			return __this.HasOwnInterstitialTemplate;
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for the ()Z query.
		/// </summary>
		static IntPtr id_hasOwnInterstitialTemplate;
		/// <summary>
		/// Read-only: only the Java getter is bound, and each read is a fresh JNI call.
		/// </summary>
		public virtual unsafe bool HasOwnInterstitialTemplate {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG']/method[@name='hasOwnInterstitialTemplate' and count(parameter)=0]"
			[Register ("hasOwnInterstitialTemplate", "()Z", "GetHasOwnInterstitialTemplateHandler")]
			get {
				// Lazy lookup on the first read.
				if (id_hasOwnInterstitialTemplate == IntPtr.Zero)
					id_hasOwnInterstitialTemplate = JNIEnv.GetMethodID (class_ref, "hasOwnInterstitialTemplate", "()Z");
				try {

					// Virtual call for a plain ADG, nonvirtual for subclasses.
					if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_hasOwnInterstitialTemplate);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_hasOwnInterstitialTemplate);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate that backs isReadyForInterstitial for managed subclasses.
		/// </summary>
		static Delegate cb_isReadyForInterstitial;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the getter; creates the delegate once.
		/// </summary>
		static Delegate GetIsReadyForInterstitialHandler ()
		{
			if (cb_isReadyForInterstitial == null)
				cb_isReadyForInterstitial = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsReadyForInterstitial);
			return cb_isReadyForInterstitial;
		}

		/// <summary>
		/// Java entry point for an overridden IsReadyForInterstitial.
		/// </summary>
		static bool n_IsReadyForInterstitial (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual property.
			return __this.IsReadyForInterstitial;
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for isReadyForInterstitial()Z.
		/// </summary>
		static IntPtr id_isReadyForInterstitial;
		/// <summary>
		/// A read-only boolean query; it has no link in this class to the void method
		/// ReadyForInterstitial beyond the shared Java class.
		/// </summary>
		public virtual unsafe bool IsReadyForInterstitial {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG']/method[@name='isReadyForInterstitial' and count(parameter)=0]"
			[Register ("isReadyForInterstitial", "()Z", "GetIsReadyForInterstitialHandler")]
			get {
				// Looked up on the first read.
				if (id_isReadyForInterstitial == IntPtr.Zero)
					id_isReadyForInterstitial = JNIEnv.GetMethodID (class_ref, "isReadyForInterstitial", "()Z");
				try {

					// Threshold check as elsewhere; a subclass reaches ADG's Java body through the
					// nonvirtual call.
					if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_isReadyForInterstitial);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_isReadyForInterstitial);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate that backs isReadyToDismissInterstitial for managed subclasses.
		/// </summary>
		static Delegate cb_isReadyToDismissInterstitial;
#pragma warning disable 0169
		/// <summary>
		/// Creates and caches the delegate on the first request.
		/// </summary>
		static Delegate GetIsReadyToDismissInterstitialHandler ()
		{
			if (cb_isReadyToDismissInterstitial == null)
				cb_isReadyToDismissInterstitial = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsReadyToDismissInterstitial);
			return cb_isReadyToDismissInterstitial;
		}

		/// <summary>
		/// Entry point Java uses when a subclass overrides the property.
		/// </summary>
		static bool n_IsReadyToDismissInterstitial (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Returns whatever the managed getter, possibly overridden, reports.
			return __this.IsReadyToDismissInterstitial;
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for the ()Z query.
		/// </summary>
		static IntPtr id_isReadyToDismissInterstitial;
		/// <summary>
		/// Read-only query; each read crosses into Java again instead of reusing a stored value.
		/// </summary>
		public virtual unsafe bool IsReadyToDismissInterstitial {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG']/method[@name='isReadyToDismissInterstitial' and count(parameter)=0]"
			[Register ("isReadyToDismissInterstitial", "()Z", "GetIsReadyToDismissInterstitialHandler")]
			get {
				// Lazy lookup.
				if (id_isReadyToDismissInterstitial == IntPtr.Zero)
					id_isReadyToDismissInterstitial = JNIEnv.GetMethodID (class_ref, "isReadyToDismissInterstitial", "()Z");
				try {

					// Virtual or nonvirtual call, chosen by the runtime type.
					if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_isReadyToDismissInterstitial);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_isReadyToDismissInterstitial);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate that backs isUnifiedNativeAd for managed subclasses.
		/// </summary>
		static Delegate cb_isUnifiedNativeAd;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the getter.
		/// </summary>
		static Delegate GetIsUnifiedNativeAdHandler ()
		{
			if (cb_isUnifiedNativeAd == null)
				cb_isUnifiedNativeAd = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsUnifiedNativeAd);
			return cb_isUnifiedNativeAd;
		}

		/// <summary>
		/// Java entry point for an overridden IsUnifiedNativeAd.
		/// </summary>
		static bool n_IsUnifiedNativeAd (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the managed, possibly overridden, getter.
			return __this.IsUnifiedNativeAd;
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for isUnifiedNativeAd()Z.
		/// </summary>
		static IntPtr id_isUnifiedNativeAd;
		/// <summary>
		/// Read-only here; the value is written through the separately bound
		/// SetEnableUnifiedNativeAd method, not a property setter.
		/// </summary>
		public virtual unsafe bool IsUnifiedNativeAd {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG']/method[@name='isUnifiedNativeAd' and count(parameter)=0]"
			[Register ("isUnifiedNativeAd", "()Z", "GetIsUnifiedNativeAdHandler")]
			get {
				// Resolved on the first read.
				if (id_isUnifiedNativeAd == IntPtr.Zero)
					id_isUnifiedNativeAd = JNIEnv.GetMethodID (class_ref, "isUnifiedNativeAd", "()Z");
				try {

					// Dispatch split by runtime type, as in the other getters.
					if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_isUnifiedNativeAd);
					else
						return JNIEnv.CallNonvirtualBooleanMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_isUnifiedNativeAd);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate that backs getLocationId for managed subclasses.
		/// </summary>
		static Delegate cb_getLocationId;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the LocationId getter.
		/// </summary>
		static Delegate GetGetLocationIdHandler ()
		{
			if (cb_getLocationId == null)
				cb_getLocationId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetLocationId);
			return cb_getLocationId;
		}

		/// <summary>
		/// Java-side entry point for an overridden getter.
		/// </summary>
		static IntPtr n_GetLocationId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Returns a new Java string reference that the Java caller owns.
			return JNIEnv.NewString (__this.LocationId);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate that backs setLocationId(String).
		/// </summary>
		static Delegate cb_setLocationId_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the setter.
		/// </summary>
		static Delegate GetSetLocationId_Ljava_lang_String_Handler ()
		{
			if (cb_setLocationId_Ljava_lang_String_ == null)
				cb_setLocationId_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetLocationId_Ljava_lang_String_);
			return cb_setLocationId_Ljava_lang_String_;
		}

		/// <summary>
		/// Receives the string as a raw Java reference.
		/// </summary>
		static void n_SetLocationId_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// GetString with DoNotTransfer copies the text without deleting the caller's
			// reference.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// Passes the copy to the managed setter.
			__this.LocationId = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Getter ID for getLocationId.
		/// </summary>
		static IntPtr id_getLocationId;
		/// <summary>
		/// Setter ID for setLocationId(String).
		/// </summary>
		static IntPtr id_setLocationId_Ljava_lang_String_;
		/// <summary>
		/// String property over getLocationId and setLocationId. Every access crosses JNI and
		/// copies the text, so a loop that reads it repeatedly pays that cost each time.
		/// </summary>
		public virtual unsafe string LocationId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG']/method[@name='getLocationId' and count(parameter)=0]"
			[Register ("getLocationId", "()Ljava/lang/String;", "GetGetLocationIdHandler")]
			get {
				// Looked up on the first read.
				if (id_getLocationId == IntPtr.Zero)
					id_getLocationId = JNIEnv.GetMethodID (class_ref, "getLocationId", "()Ljava/lang/String;");
				try {

					// The returned Java string is copied into managed memory, and GetString
					// releases its local reference.
					if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
						return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getLocationId), JniHandleOwnership.TransferLocalRef);
					else
						return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_getLocationId), JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.socdm.d.adgeneration']/class[@name='ADG']/method[@name='setLocationId' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setLocationId", "(Ljava/lang/String;)V", "GetSetLocationId_Ljava_lang_String_Handler")]
			set {
				// Looked up on the first write.
				if (id_setLocationId_Ljava_lang_String_ == IntPtr.Zero)
					id_setLocationId_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setLocationId", "(Ljava/lang/String;)V");
				// The Java string is created before the try so that the finally can release it.
				IntPtr native_p0 = JNIEnv.NewString (value);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_p0);

					// Virtual call for a plain ADG, nonvirtual for subclasses.
					if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setLocationId_Ljava_lang_String_, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setLocationId_Ljava_lang_String_, __args);
				} finally {
					// Releases the temporary string reference even if the Java setter throws.
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}
		}

		/// <summary>
		/// Delegate that backs the two-string addADGLabelTargetingWithCustomKey for managed
		/// subclasses.
		/// </summary>
		static Delegate cb_addADGLabelTargetingWithCustomKey_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method's Register attribute.
		/// </summary>
		static Delegate GetAddADGLabelTargetingWithCustomKey_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_addADGLabelTargetingWithCustomKey_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_addADGLabelTargetingWithCustomKey_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_AddADGLabelTargetingWithCustomKey_Ljava_lang_String_Ljava_lang_String_);
			return cb_addADGLabelTargetingWithCustomKey_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Java entry point taking two string references.
		/// </summary>
		static void n_AddADGLabelTargetingWithCustomKey_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Both strings are copied with DoNotTransfer; the Java caller still owns the
			// references.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			// Calls the virtual method with the pair in Java's order, p0 then p1.
			__this.AddADGLabelTargetingWithCustomKey (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for the (String, String) void method.
		/// </summary>
		static IntPtr id_addADGLabelTargetingWithCustomKey_Ljava_lang_String_Ljava_lang_String_;
		/// <summary>
		/// Sends two strings to Java's addADGLabelTargetingWithCustomKey. The order is preserved,
		/// so swapping the arguments changes which string lands in each Java parameter.
		/// </summary>
		[Register ("addADGLabelTargetingWithCustomKey", "(Ljava/lang/String;Ljava/lang/String;)V", "GetAddADGLabelTargetingWithCustomKey_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe void AddADGLabelTargetingWithCustomKey (string p0, string p1)
		{
			// Looked up on the first call.
			if (id_addADGLabelTargetingWithCustomKey_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_addADGLabelTargetingWithCustomKey_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "addADGLabelTargetingWithCustomKey", "(Ljava/lang/String;Ljava/lang/String;)V");
			// Each string becomes its own local reference, and the finally releases both.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				// Two slots matching (String, String).
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (native_p1);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_addADGLabelTargetingWithCustomKey_Ljava_lang_String_Ljava_lang_String_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_addADGLabelTargetingWithCustomKey_Ljava_lang_String_Ljava_lang_String_, __args);
			} finally {
				// Releases both references in the order they were made.
				JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		/// <summary>
		/// Delegate that backs addHeaderBiddingParam for managed subclasses.
		/// </summary>
		static Delegate cb_addHeaderBiddingParam_Lcom_socdm_d_adgeneration_ADGConsts_ADGHeaderBiddingParamKeys_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method; created once.
		/// </summary>
		static Delegate GetAddHeaderBiddingParam_Lcom_socdm_d_adgeneration_ADGConsts_ADGHeaderBiddingParamKeys_Ljava_lang_String_Handler ()
		{
			if (cb_addHeaderBiddingParam_Lcom_socdm_d_adgeneration_ADGConsts_ADGHeaderBiddingParamKeys_Ljava_lang_String_ == null)
				cb_addHeaderBiddingParam_Lcom_socdm_d_adgeneration_ADGConsts_ADGHeaderBiddingParamKeys_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_AddHeaderBiddingParam_Lcom_socdm_d_adgeneration_ADGConsts_ADGHeaderBiddingParamKeys_Ljava_lang_String_);
			return cb_addHeaderBiddingParam_Lcom_socdm_d_adgeneration_ADGConsts_ADGHeaderBiddingParamKeys_Ljava_lang_String_;
		}

		/// <summary>
		/// Java entry point taking an enum reference and a string reference.
		/// </summary>
		static void n_AddHeaderBiddingParam_Lcom_socdm_d_adgeneration_ADGConsts_ADGHeaderBiddingParamKeys_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// The key arrives as an ADGConsts.ADGHeaderBiddingParamKeys wrapper over a borrowed
			// reference.
			global::Com.Socdm.D.Adgeneration.ADGConsts.ADGHeaderBiddingParamKeys p0 = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGHeaderBiddingParamKeys> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			// Forwards both values to the virtual managed method.
			__this.AddHeaderBiddingParam (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID keyed by the enum-plus-string signature.
		/// </summary>
		static IntPtr id_addHeaderBiddingParam_Lcom_socdm_d_adgeneration_ADGConsts_ADGHeaderBiddingParamKeys_Ljava_lang_String_;
		/// <summary>
		/// Pairs an ADGHeaderBiddingParamKeys constant with a string value. The constant is passed
		/// by its existing handle, the string as a new Java string.
		/// </summary>
		[Register ("addHeaderBiddingParam", "(Lcom/socdm/d/adgeneration/ADGConsts$ADGHeaderBiddingParamKeys;Ljava/lang/String;)V", "GetAddHeaderBiddingParam_Lcom_socdm_d_adgeneration_ADGConsts_ADGHeaderBiddingParamKeys_Ljava_lang_String_Handler")]
		public virtual unsafe void AddHeaderBiddingParam (global::Com.Socdm.D.Adgeneration.ADGConsts.ADGHeaderBiddingParamKeys p0, string p1)
		{
			// Lazy lookup; the signature names the nested Java class
			// ADGConsts$ADGHeaderBiddingParamKeys.
			if (id_addHeaderBiddingParam_Lcom_socdm_d_adgeneration_ADGConsts_ADGHeaderBiddingParamKeys_Ljava_lang_String_ == IntPtr.Zero)
				id_addHeaderBiddingParam_Lcom_socdm_d_adgeneration_ADGConsts_ADGHeaderBiddingParamKeys_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "addHeaderBiddingParam", "(Lcom/socdm/d/adgeneration/ADGConsts$ADGHeaderBiddingParamKeys;Ljava/lang/String;)V");
			// Only the string needs a new reference; the enum wrapper already holds one.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JValue* __args = stackalloc JValue [2];
				// A null key is sent as a Java null.
				__args [0] = new JValue ((object) p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JValue (native_p1);

				// Virtual or nonvirtual dispatch, as elsewhere.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_addHeaderBiddingParam_Lcom_socdm_d_adgeneration_ADGConsts_ADGHeaderBiddingParamKeys_Ljava_lang_String_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_addHeaderBiddingParam_Lcom_socdm_d_adgeneration_ADGConsts_ADGHeaderBiddingParamKeys_Ljava_lang_String_, __args);
			} finally {
				// Deletes only the string reference this call created; the enum's reference
				// belongs to its wrapper.
				JNIEnv.DeleteLocalRef (native_p1);
				// Keeps the enum wrapper alive until Java has used its handle.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate that backs addHeaderBiddingParamsWithAmznAdResponse for managed subclasses.
		/// </summary>
		static Delegate cb_addHeaderBiddingParamsWithAmznAdResponse_Ljava_lang_Object_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetAddHeaderBiddingParamsWithAmznAdResponse_Ljava_lang_Object_Handler ()
		{
			if (cb_addHeaderBiddingParamsWithAmznAdResponse_Ljava_lang_Object_ == null)
				cb_addHeaderBiddingParamsWithAmznAdResponse_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_AddHeaderBiddingParamsWithAmznAdResponse_Ljava_lang_Object_);
			return cb_addHeaderBiddingParamsWithAmznAdResponse_Ljava_lang_Object_;
		}

		/// <summary>
		/// Java entry point receiving an arbitrary Java object.
		/// </summary>
		static void n_AddHeaderBiddingParamsWithAmznAdResponse_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Wrapped as a plain Java.Lang.Object, since the Java signature takes Object.
			global::Java.Lang.Object p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Passes it to the virtual managed method.
			__this.AddHeaderBiddingParamsWithAmznAdResponse (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for the (Object)V method.
		/// </summary>
		static IntPtr id_addHeaderBiddingParamsWithAmznAdResponse_Ljava_lang_Object_;
		/// <summary>
		/// Accepts any Java object. The managed type puts no limit on it, so any check of the
		/// argument's type is left to the Java method.
		/// </summary>
		[Register ("addHeaderBiddingParamsWithAmznAdResponse", "(Ljava/lang/Object;)V", "GetAddHeaderBiddingParamsWithAmznAdResponse_Ljava_lang_Object_Handler")]
		public virtual unsafe void AddHeaderBiddingParamsWithAmznAdResponse (global::Java.Lang.Object p0)
		{
			// Looked up on the first call.
			if (id_addHeaderBiddingParamsWithAmznAdResponse_Ljava_lang_Object_ == IntPtr.Zero)
				id_addHeaderBiddingParamsWithAmznAdResponse_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "addHeaderBiddingParamsWithAmznAdResponse", "(Ljava/lang/Object;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// p0 is already a Java.Lang.Object, so its Handle is read without a cast; null
				// becomes a Java null.
				__args [0] = new JValue ((object) p0 == null ? IntPtr.Zero : p0.Handle);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_addHeaderBiddingParamsWithAmznAdResponse_Ljava_lang_Object_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_addHeaderBiddingParamsWithAmznAdResponse_Ljava_lang_Object_, __args);
			} finally {
				// Keeps the argument's wrapper alive through the JNI call.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate that backs addMediationNativeAdView for managed subclasses.
		/// </summary>
		static Delegate cb_addMediationNativeAdView_Landroid_view_View_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetAddMediationNativeAdView_Landroid_view_View_Handler ()
		{
			if (cb_addMediationNativeAdView_Landroid_view_View_ == null)
				cb_addMediationNativeAdView_Landroid_view_View_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_AddMediationNativeAdView_Landroid_view_View_);
			return cb_addMediationNativeAdView_Landroid_view_View_;
		}

		/// <summary>
		/// Java entry point receiving a View reference.
		/// </summary>
		static void n_AddMediationNativeAdView_Landroid_view_View_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// The View is wrapped without taking ownership of its reference.
			global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.AddMediationNativeAdView (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for addMediationNativeAdView(View).
		/// </summary>
		static IntPtr id_addMediationNativeAdView_Landroid_view_View_;
		/// <summary>
		/// Hands a View to the Java method; the Java side decides what it does with it.
		/// </summary>
		[Register ("addMediationNativeAdView", "(Landroid/view/View;)V", "GetAddMediationNativeAdView_Landroid_view_View_Handler")]
		public virtual unsafe void AddMediationNativeAdView (global::Android.Views.View p0)
		{
			// Looked up on the first call.
			if (id_addMediationNativeAdView_Landroid_view_View_ == IntPtr.Zero)
				id_addMediationNativeAdView_Landroid_view_View_ = JNIEnv.GetMethodID (class_ref, "addMediationNativeAdView", "(Landroid/view/View;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// A null view becomes a Java null; otherwise the View's handle is passed.
				__args [0] = new JValue ((object) p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_addMediationNativeAdView_Landroid_view_View_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_addMediationNativeAdView_Landroid_view_View_, __args);
			} finally {
				// Keeps the View wrapper alive until Java has received its handle.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate that backs addObserver for managed subclasses.
		/// </summary>
		static Delegate cb_addObserver_Lcom_socdm_d_adgeneration_observer_Observer_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetAddObserver_Lcom_socdm_d_adgeneration_observer_Observer_Handler ()
		{
			if (cb_addObserver_Lcom_socdm_d_adgeneration_observer_Observer_ == null)
				cb_addObserver_Lcom_socdm_d_adgeneration_observer_Observer_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_AddObserver_Lcom_socdm_d_adgeneration_observer_Observer_);
			return cb_addObserver_Lcom_socdm_d_adgeneration_observer_Observer_;
		}

		/// <summary>
		/// Java entry point receiving an Observer reference.
		/// </summary>
		static void n_AddObserver_Lcom_socdm_d_adgeneration_observer_Observer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// GetObject<IObserver> gives a managed object implementing IObserver over the borrowed
			// Java Observer.
			global::Com.Socdm.D.Adgeneration.Observer.IObserver p0 = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Observer.IObserver> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.AddObserver (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for addObserver(Observer).
		/// </summary>
		static IntPtr id_addObserver_Lcom_socdm_d_adgeneration_observer_Observer_;
		/// <summary>
		/// Registers an observer with the Java object. The argument is typed by interface, so any
		/// IObserver can be passed at compile time.
		/// </summary>
		[Register ("addObserver", "(Lcom/socdm/d/adgeneration/observer/Observer;)V", "GetAddObserver_Lcom_socdm_d_adgeneration_observer_Observer_Handler")]
		public virtual unsafe void AddObserver (global::Com.Socdm.D.Adgeneration.Observer.IObserver p0)
		{
			// Looked up on the first call.
			if (id_addObserver_Lcom_socdm_d_adgeneration_observer_Observer_ == IntPtr.Zero)
				id_addObserver_Lcom_socdm_d_adgeneration_observer_Observer_ = JNIEnv.GetMethodID (class_ref, "addObserver", "(Lcom/socdm/d/adgeneration/observer/Observer;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// The interface is cast to Java.Lang.Object to obtain a handle, so an IObserver
				// implementation that does not derive from Java.Lang.Object throws
				// InvalidCastException here. For an interface type, == null is a plain reference
				// test.
				__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_addObserver_Lcom_socdm_d_adgeneration_observer_Observer_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_addObserver_Lcom_socdm_d_adgeneration_observer_Observer_, __args);
			} finally {
				// Keeps the observer's wrapper alive during the call.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate that backs addRequestOptionParam for managed subclasses.
		/// </summary>
		static Delegate cb_addRequestOptionParam_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetAddRequestOptionParam_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_addRequestOptionParam_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_addRequestOptionParam_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_AddRequestOptionParam_Ljava_lang_String_Ljava_lang_String_);
			return cb_addRequestOptionParam_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Java entry point taking two string references.
		/// </summary>
		static void n_AddRequestOptionParam_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Both strings are copied, and the caller's references are left untouched.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			// Forwards the pair in order to the virtual method.
			__this.AddRequestOptionParam (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for addRequestOptionParam(String, String).
		/// </summary>
		static IntPtr id_addRequestOptionParam_Ljava_lang_String_Ljava_lang_String_;
		/// <summary>
		/// Sends two strings to the Java method in the order given.
		/// </summary>
		[Register ("addRequestOptionParam", "(Ljava/lang/String;Ljava/lang/String;)V", "GetAddRequestOptionParam_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe void AddRequestOptionParam (string p0, string p1)
		{
			// Looked up on the first call.
			if (id_addRequestOptionParam_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_addRequestOptionParam_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "addRequestOptionParam", "(Ljava/lang/String;Ljava/lang/String;)V");
			// Two new Java strings, each released in the finally.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				// Two slots for the two string references, in parameter order.
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (native_p1);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_addRequestOptionParam_Ljava_lang_String_Ljava_lang_String_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_addRequestOptionParam_Ljava_lang_String_Ljava_lang_String_, __args);
			} finally {
				// Frees both temporary string references after the call.
				JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		/// <summary>
		/// Delegate that backs the one-argument delegateViewManagement for managed subclasses.
		/// </summary>
		static Delegate cb_delegateViewManagement_Landroid_view_View_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on this overload's Register attribute.
		/// </summary>
		static Delegate GetDelegateViewManagement_Landroid_view_View_Handler ()
		{
			if (cb_delegateViewManagement_Landroid_view_View_ == null)
				cb_delegateViewManagement_Landroid_view_View_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_DelegateViewManagement_Landroid_view_View_);
			return cb_delegateViewManagement_Landroid_view_View_;
		}

		/// <summary>
		/// Java entry point for the (View)V overload.
		/// </summary>
		static void n_DelegateViewManagement_Landroid_view_View_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// The View is borrowed from the Java caller.
			global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Calls the one-argument managed overload.
			__this.DelegateViewManagement (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for the one-argument overload; kept apart from the two-argument overload's ID.
		/// </summary>
		static IntPtr id_delegateViewManagement_Landroid_view_View_;
		/// <summary>
		/// Passes a single View to Java's delegateViewManagement.
		/// </summary>
		[Register ("delegateViewManagement", "(Landroid/view/View;)V", "GetDelegateViewManagement_Landroid_view_View_Handler")]
		public virtual unsafe void DelegateViewManagement (global::Android.Views.View p0)
		{
			// Looked up with the exact (View)V signature, so it cannot resolve to the two-argument
			// overload.
			if (id_delegateViewManagement_Landroid_view_View_ == IntPtr.Zero)
				id_delegateViewManagement_Landroid_view_View_ = JNIEnv.GetMethodID (class_ref, "delegateViewManagement", "(Landroid/view/View;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// A null view is sent as a Java null.
				__args [0] = new JValue ((object) p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_delegateViewManagement_Landroid_view_View_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_delegateViewManagement_Landroid_view_View_, __args);
			} finally {
				// Keeps the View wrapper alive through the call.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate for the two-argument delegateViewManagement. Each signature has its own ID and
		/// delegate fields, even though both map to the same Java name.
		/// </summary>
		static Delegate cb_delegateViewManagement_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAd_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the two-argument overload.
		/// </summary>
		static Delegate GetDelegateViewManagement_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAd_Handler ()
		{
			if (cb_delegateViewManagement_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAd_ == null)
				cb_delegateViewManagement_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAd_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_DelegateViewManagement_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAd_);
			return cb_delegateViewManagement_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAd_;
		}

		/// <summary>
		/// Java entry point receiving a View and an ADGNativeAd reference.
		/// </summary>
		static void n_DelegateViewManagement_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAd_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Wraps the View without taking ownership.
			global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Wraps the native ad object, also borrowed.
			global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd p1 = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd> (native_p1, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Calls the two-argument managed overload, keeping the argument order.
			__this.DelegateViewManagement (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for the (View, ADGNativeAd)V signature.
		/// </summary>
		static IntPtr id_delegateViewManagement_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAd_;
		/// <summary>
		/// Passes a View together with an ADGNativeAd to Java.
		/// </summary>
		[Register ("delegateViewManagement", "(Landroid/view/View;Lcom/socdm/d/adgeneration/nativead/ADGNativeAd;)V", "GetDelegateViewManagement_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAd_Handler")]
		public virtual unsafe void DelegateViewManagement (global::Android.Views.View p0, global::Com.Socdm.D.Adgeneration.Nativead.ADGNativeAd p1)
		{
			// Resolved against the full two-argument signature.
			if (id_delegateViewManagement_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAd_ == IntPtr.Zero)
				id_delegateViewManagement_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAd_ = JNIEnv.GetMethodID (class_ref, "delegateViewManagement", "(Landroid/view/View;Lcom/socdm/d/adgeneration/nativead/ADGNativeAd;)V");
			try {
				JValue* __args = stackalloc JValue [2];
				// First slot: the View, or a Java null.
				__args [0] = new JValue ((object) p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Second slot: the native ad, or a Java null.
				__args [1] = new JValue ((object) p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_delegateViewManagement_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAd_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_delegateViewManagement_Landroid_view_View_Lcom_socdm_d_adgeneration_nativead_ADGNativeAd_, __args);
			} finally {
				// Both wrappers stay alive until Java has used their handles.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Delegate that backs deleteObserver for managed subclasses.
		/// </summary>
		static Delegate cb_deleteObserver_Lcom_socdm_d_adgeneration_observer_Observer_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetDeleteObserver_Lcom_socdm_d_adgeneration_observer_Observer_Handler ()
		{
			if (cb_deleteObserver_Lcom_socdm_d_adgeneration_observer_Observer_ == null)
				cb_deleteObserver_Lcom_socdm_d_adgeneration_observer_Observer_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_DeleteObserver_Lcom_socdm_d_adgeneration_observer_Observer_);
			return cb_deleteObserver_Lcom_socdm_d_adgeneration_observer_Observer_;
		}

		/// <summary>
		/// Java entry point receiving an Observer reference.
		/// </summary>
		static void n_DeleteObserver_Lcom_socdm_d_adgeneration_observer_Observer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Wraps the borrowed Observer as an IObserver.
			global::Com.Socdm.D.Adgeneration.Observer.IObserver p0 = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Observer.IObserver> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.DeleteObserver (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for deleteObserver(Observer).
		/// </summary>
		static IntPtr id_deleteObserver_Lcom_socdm_d_adgeneration_observer_Observer_;
		/// <summary>
		/// Counterpart call to AddObserver. Which observer Java removes depends on how Java
		/// compares the object it receives.
		/// </summary>
		[Register ("deleteObserver", "(Lcom/socdm/d/adgeneration/observer/Observer;)V", "GetDeleteObserver_Lcom_socdm_d_adgeneration_observer_Observer_Handler")]
		public virtual unsafe void DeleteObserver (global::Com.Socdm.D.Adgeneration.Observer.IObserver p0)
		{
			// Looked up on the first call.
			if (id_deleteObserver_Lcom_socdm_d_adgeneration_observer_Observer_ == IntPtr.Zero)
				id_deleteObserver_Lcom_socdm_d_adgeneration_observer_Observer_ = JNIEnv.GetMethodID (class_ref, "deleteObserver", "(Lcom/socdm/d/adgeneration/observer/Observer;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// The same Java.Lang.Object cast as in AddObserver applies, so non-Java
				// implementations throw here too.
				__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_deleteObserver_Lcom_socdm_d_adgeneration_observer_Observer_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_deleteObserver_Lcom_socdm_d_adgeneration_observer_Observer_, __args);
			} finally {
				// Keeps the observer wrapper alive during the call.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate that backs destroyAdView for managed subclasses.
		/// </summary>
		static Delegate cb_destroyAdView;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetDestroyAdViewHandler ()
		{
			if (cb_destroyAdView == null)
				cb_destroyAdView = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_DestroyAdView);
			return cb_destroyAdView;
		}

		/// <summary>
		/// Java entry point with no arguments besides the target object.
		/// </summary>
		static void n_DestroyAdView (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Calls the virtual managed method so that an override runs.
			__this.DestroyAdView ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for destroyAdView()V.
		/// </summary>
		static IntPtr id_destroyAdView;
		/// <summary>
		/// Forwards to the Java destroyAdView. The managed wrapper and its handle are not released
		/// by this call.
		/// </summary>
		[Register ("destroyAdView", "()V", "GetDestroyAdViewHandler")]
		public virtual unsafe void DestroyAdView ()
		{
			// Looked up on the first call.
			if (id_destroyAdView == IntPtr.Zero)
				id_destroyAdView = JNIEnv.GetMethodID (class_ref, "destroyAdView", "()V");
			try {

				// No arguments, so the call overloads without a JValue buffer are used.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_destroyAdView);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_destroyAdView);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs disableCallingNativeAdTrackers for managed subclasses.
		/// </summary>
		static Delegate cb_disableCallingNativeAdTrackers;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetDisableCallingNativeAdTrackersHandler ()
		{
			if (cb_disableCallingNativeAdTrackers == null)
				cb_disableCallingNativeAdTrackers = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_DisableCallingNativeAdTrackers);
			return cb_disableCallingNativeAdTrackers;
		}

		/// <summary>
		/// Java entry point with no arguments.
		/// </summary>
		static void n_DisableCallingNativeAdTrackers (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Invokes the virtual managed method.
			__this.DisableCallingNativeAdTrackers ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for disableCallingNativeAdTrackers()V.
		/// </summary>
		static IntPtr id_disableCallingNativeAdTrackers;
		/// <summary>
		/// Forwards to the Java method of the same name; any state it changes lives in the Java
		/// object.
		/// </summary>
		[Register ("disableCallingNativeAdTrackers", "()V", "GetDisableCallingNativeAdTrackersHandler")]
		public virtual unsafe void DisableCallingNativeAdTrackers ()
		{
			// Looked up on the first call.
			if (id_disableCallingNativeAdTrackers == IntPtr.Zero)
				id_disableCallingNativeAdTrackers = JNIEnv.GetMethodID (class_ref, "disableCallingNativeAdTrackers", "()V");
			try {

				// Dispatch by runtime type, with no argument buffer.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_disableCallingNativeAdTrackers);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_disableCallingNativeAdTrackers);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs dismiss for managed subclasses.
		/// </summary>
		static Delegate cb_dismiss;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetDismissHandler ()
		{
			if (cb_dismiss == null)
				cb_dismiss = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Dismiss);
			return cb_dismiss;
		}

		/// <summary>
		/// Java entry point for an overridden Dismiss.
		/// </summary>
		static void n_Dismiss (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Invokes the virtual managed method.
			__this.Dismiss ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for dismiss()V.
		/// </summary>
		static IntPtr id_dismiss;
		/// <summary>
		/// Forwards to the Java dismiss; what that means is left entirely to the Java side.
		/// </summary>
		[Register ("dismiss", "()V", "GetDismissHandler")]
		public virtual unsafe void Dismiss ()
		{
			// Looked up on the first call.
			if (id_dismiss == IntPtr.Zero)
				id_dismiss = JNIEnv.GetMethodID (class_ref, "dismiss", "()V");
			try {

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_dismiss);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_dismiss);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs enableRetryingOnFailedMediation for managed subclasses.
		/// </summary>
		static Delegate cb_enableRetryingOnFailedMediation;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetEnableRetryingOnFailedMediationHandler ()
		{
			if (cb_enableRetryingOnFailedMediation == null)
				cb_enableRetryingOnFailedMediation = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_EnableRetryingOnFailedMediation);
			return cb_enableRetryingOnFailedMediation;
		}

		/// <summary>
		/// Java entry point with no arguments.
		/// </summary>
		static void n_EnableRetryingOnFailedMediation (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Invokes the virtual managed method.
			__this.EnableRetryingOnFailedMediation ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for enableRetryingOnFailedMediation()V.
		/// </summary>
		static IntPtr id_enableRetryingOnFailedMediation;
		/// <summary>
		/// Takes no argument, so the call carries no value; whatever the Java method sets has no
		/// managed counterpart to turn it back.
		/// </summary>
		[Register ("enableRetryingOnFailedMediation", "()V", "GetEnableRetryingOnFailedMediationHandler")]
		public virtual unsafe void EnableRetryingOnFailedMediation ()
		{
			// Looked up on the first call.
			if (id_enableRetryingOnFailedMediation == IntPtr.Zero)
				id_enableRetryingOnFailedMediation = JNIEnv.GetMethodID (class_ref, "enableRetryingOnFailedMediation", "()V");
			try {

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_enableRetryingOnFailedMediation);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_enableRetryingOnFailedMediation);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs finishMediation for managed subclasses.
		/// </summary>
		static Delegate cb_finishMediation;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetFinishMediationHandler ()
		{
			if (cb_finishMediation == null)
				cb_finishMediation = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_FinishMediation);
			return cb_finishMediation;
		}

		/// <summary>
		/// Java entry point for an overridden FinishMediation.
		/// </summary>
		static void n_FinishMediation (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Invokes the virtual managed method.
			__this.FinishMediation ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for finishMediation()V.
		/// </summary>
		static IntPtr id_finishMediation;
		/// <summary>
		/// Forwards to the Java finishMediation without arguments.
		/// </summary>
		[Register ("finishMediation", "()V", "GetFinishMediationHandler")]
		public virtual unsafe void FinishMediation ()
		{
			// Looked up on the first call.
			if (id_finishMediation == IntPtr.Zero)
				id_finishMediation = JNIEnv.GetMethodID (class_ref, "finishMediation", "()V");
			try {

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_finishMediation);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_finishMediation);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs getNativeMediationView for managed subclasses.
		/// </summary>
		static Delegate cb_getNativeMediationView_Landroid_view_View_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method; the cast fixes a delegate shape that takes one reference
		/// and returns one.
		/// </summary>
		static Delegate GetGetNativeMediationView_Landroid_view_View_Handler ()
		{
			if (cb_getNativeMediationView_Landroid_view_View_ == null)
				cb_getNativeMediationView_Landroid_view_View_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetNativeMediationView_Landroid_view_View_);
			return cb_getNativeMediationView_Landroid_view_View_;
		}

		/// <summary>
		/// Java entry point that takes a View and must hand a View reference back.
		/// </summary>
		static IntPtr n_GetNativeMediationView_Landroid_view_View_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Wraps the incoming View without owning its reference.
			global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Converts the managed result into a new local reference owned by the Java caller; a
			// null result becomes IntPtr.Zero.
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetNativeMediationView (p0));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for getNativeMediationView(View)View.
		/// </summary>
		static IntPtr id_getNativeMediationView_Landroid_view_View_;
		/// <summary>
		/// Sends a View to Java and returns the View that Java gives back, which may or may not be
		/// the same object.
		/// </summary>
		[Register ("getNativeMediationView", "(Landroid/view/View;)Landroid/view/View;", "GetGetNativeMediationView_Landroid_view_View_Handler")]
		public virtual unsafe global::Android.Views.View GetNativeMediationView (global::Android.Views.View p0)
		{
			// Looked up on the first call.
			if (id_getNativeMediationView_Landroid_view_View_ == IntPtr.Zero)
				id_getNativeMediationView_Landroid_view_View_ = JNIEnv.GetMethodID (class_ref, "getNativeMediationView", "(Landroid/view/View;)Landroid/view/View;");
			try {
				JValue* __args = stackalloc JValue [1];
				// A null argument is sent as a Java null.
				__args [0] = new JValue ((object) p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);

				// The returned View reference is wrapped with TransferLocalRef, so the wrapper
				// owns it; a Java null result returns null.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Android.Views.View> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getNativeMediationView_Landroid_view_View_, __args), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Android.Views.View> (JNIEnv.CallNonvirtualObjectMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_getNativeMediationView_Landroid_view_View_, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps the argument's wrapper alive until the Java call has returned.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate that backs pause for managed subclasses.
		/// </summary>
		static Delegate cb_pause;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetPauseHandler ()
		{
			if (cb_pause == null)
				cb_pause = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Pause);
			return cb_pause;
		}

		/// <summary>
		/// Java entry point for an overridden Pause.
		/// </summary>
		static void n_Pause (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Invokes the virtual managed method.
			__this.Pause ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for pause()V.
		/// </summary>
		static IntPtr id_pause;
		/// <summary>
		/// Forwards to the Java pause; this wrapper keeps no state of its own.
		/// </summary>
		[Register ("pause", "()V", "GetPauseHandler")]
		public virtual unsafe void Pause ()
		{
			// Looked up on the first call.
			if (id_pause == IntPtr.Zero)
				id_pause = JNIEnv.GetMethodID (class_ref, "pause", "()V");
			try {

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_pause);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_pause);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs readyForInterstitial for managed subclasses.
		/// </summary>
		static Delegate cb_readyForInterstitial;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetReadyForInterstitialHandler ()
		{
			if (cb_readyForInterstitial == null)
				cb_readyForInterstitial = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_ReadyForInterstitial);
			return cb_readyForInterstitial;
		}

		/// <summary>
		/// Java entry point for an overridden ReadyForInterstitial.
		/// </summary>
		static void n_ReadyForInterstitial (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Invokes the virtual managed method.
			__this.ReadyForInterstitial ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for readyForInterstitial()V, distinct from the isReadyForInterstitial()Z
		/// query.
		/// </summary>
		static IntPtr id_readyForInterstitial;
		/// <summary>
		/// A void command, unlike the boolean property IsReadyForInterstitial; the two are separate
		/// Java methods.
		/// </summary>
		[Register ("readyForInterstitial", "()V", "GetReadyForInterstitialHandler")]
		public virtual unsafe void ReadyForInterstitial ()
		{
			// Looked up on the first call.
			if (id_readyForInterstitial == IntPtr.Zero)
				id_readyForInterstitial = JNIEnv.GetMethodID (class_ref, "readyForInterstitial", "()V");
			try {

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_readyForInterstitial);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_readyForInterstitial);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs resumeRefreshTimer for managed subclasses.
		/// </summary>
		static Delegate cb_resumeRefreshTimer;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetResumeRefreshTimerHandler ()
		{
			if (cb_resumeRefreshTimer == null)
				cb_resumeRefreshTimer = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_ResumeRefreshTimer);
			return cb_resumeRefreshTimer;
		}

		/// <summary>
		/// Java entry point with no arguments.
		/// </summary>
		static void n_ResumeRefreshTimer (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Invokes the virtual managed method.
			__this.ResumeRefreshTimer ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for resumeRefreshTimer()V.
		/// </summary>
		static IntPtr id_resumeRefreshTimer;
		/// <summary>
		/// Forwards to the Java method of that name with no arguments.
		/// </summary>
		[Register ("resumeRefreshTimer", "()V", "GetResumeRefreshTimerHandler")]
		public virtual unsafe void ResumeRefreshTimer ()
		{
			// Looked up on the first call.
			if (id_resumeRefreshTimer == IntPtr.Zero)
				id_resumeRefreshTimer = JNIEnv.GetMethodID (class_ref, "resumeRefreshTimer", "()V");
			try {

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_resumeRefreshTimer);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_resumeRefreshTimer);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs sendMessage for managed subclasses.
		/// </summary>
		static Delegate cb_sendMessage_Lcom_socdm_d_adgeneration_observer_ADGMessage_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSendMessage_Lcom_socdm_d_adgeneration_observer_ADGMessage_Handler ()
		{
			if (cb_sendMessage_Lcom_socdm_d_adgeneration_observer_ADGMessage_ == null)
				cb_sendMessage_Lcom_socdm_d_adgeneration_observer_ADGMessage_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SendMessage_Lcom_socdm_d_adgeneration_observer_ADGMessage_);
			return cb_sendMessage_Lcom_socdm_d_adgeneration_observer_ADGMessage_;
		}

		/// <summary>
		/// Java entry point receiving an ADGMessage reference.
		/// </summary>
		static void n_SendMessage_Lcom_socdm_d_adgeneration_observer_ADGMessage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Wraps the borrowed message object.
			global::Com.Socdm.D.Adgeneration.Observer.ADGMessage p0 = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.Observer.ADGMessage> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SendMessage (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for sendMessage(ADGMessage).
		/// </summary>
		static IntPtr id_sendMessage_Lcom_socdm_d_adgeneration_observer_ADGMessage_;
		/// <summary>
		/// Passes an ADGMessage to Java; what Java does with it is not visible in this class.
		/// </summary>
		[Register ("sendMessage", "(Lcom/socdm/d/adgeneration/observer/ADGMessage;)V", "GetSendMessage_Lcom_socdm_d_adgeneration_observer_ADGMessage_Handler")]
		public virtual unsafe void SendMessage (global::Com.Socdm.D.Adgeneration.Observer.ADGMessage p0)
		{
			// Looked up on the first call.
			if (id_sendMessage_Lcom_socdm_d_adgeneration_observer_ADGMessage_ == IntPtr.Zero)
				id_sendMessage_Lcom_socdm_d_adgeneration_observer_ADGMessage_ = JNIEnv.GetMethodID (class_ref, "sendMessage", "(Lcom/socdm/d/adgeneration/observer/ADGMessage;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// A null message is sent as a Java null.
				__args [0] = new JValue ((object) p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_sendMessage_Lcom_socdm_d_adgeneration_observer_ADGMessage_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_sendMessage_Lcom_socdm_d_adgeneration_observer_ADGMessage_, __args);
			} finally {
				// Keeps the message wrapper alive during the call.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate that backs setActivity for managed subclasses.
		/// </summary>
		static Delegate cb_setActivity_Landroid_content_Context_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetActivity_Landroid_content_Context_Handler ()
		{
			if (cb_setActivity_Landroid_content_Context_ == null)
				cb_setActivity_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetActivity_Landroid_content_Context_);
			return cb_setActivity_Landroid_content_Context_;
		}

		/// <summary>
		/// Java entry point receiving a Context reference.
		/// </summary>
		static void n_SetActivity_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Wraps the borrowed Context.
			global::Android.Content.Context p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetActivity (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setActivity(Context).
		/// </summary>
		static IntPtr id_setActivity_Landroid_content_Context_;
		/// <summary>
		/// The Java parameter is typed as Context, so any Context wrapper is accepted here;
		/// narrower checks, if any, are made by Java.
		/// </summary>
		[Register ("setActivity", "(Landroid/content/Context;)V", "GetSetActivity_Landroid_content_Context_Handler")]
		public virtual unsafe void SetActivity (global::Android.Content.Context p0)
		{
			// Looked up on the first call.
			if (id_setActivity_Landroid_content_Context_ == IntPtr.Zero)
				id_setActivity_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "setActivity", "(Landroid/content/Context;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// A null context is passed as a Java null.
				__args [0] = new JValue ((object) p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setActivity_Landroid_content_Context_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setActivity_Landroid_content_Context_, __args);
			} finally {
				// Keeps the Context wrapper alive through the call.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate that backs setAdBackGroundColor for managed subclasses.
		/// </summary>
		static Delegate cb_setAdBackGroundColor_I;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method; the delegate shape takes an int.
		/// </summary>
		static Delegate GetSetAdBackGroundColor_IHandler ()
		{
			if (cb_setAdBackGroundColor_I == null)
				cb_setAdBackGroundColor_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetAdBackGroundColor_I);
			return cb_setAdBackGroundColor_I;
		}

		/// <summary>
		/// Java entry point receiving a Java int.
		/// </summary>
		static void n_SetAdBackGroundColor_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards the int to the virtual managed method.
			__this.SetAdBackGroundColor (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setAdBackGroundColor(int).
		/// </summary>
		static IntPtr id_setAdBackGroundColor_I;
		/// <summary>
		/// Passes a single int unchanged; how its bits are read is decided by the Java method.
		/// </summary>
		[Register ("setAdBackGroundColor", "(I)V", "GetSetAdBackGroundColor_IHandler")]
		public virtual unsafe void SetAdBackGroundColor (int p0)
		{
			// Looked up on the first call.
			if (id_setAdBackGroundColor_I == IntPtr.Zero)
				id_setAdBackGroundColor_I = JNIEnv.GetMethodID (class_ref, "setAdBackGroundColor", "(I)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// The int is placed directly in the JValue; no conversion happens.
				__args [0] = new JValue (p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setAdBackGroundColor_I, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setAdBackGroundColor_I, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs setAdFrameSize for managed subclasses.
		/// </summary>
		static Delegate cb_setAdFrameSize_Lcom_socdm_d_adgeneration_ADG_AdFrameSize_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetAdFrameSize_Lcom_socdm_d_adgeneration_ADG_AdFrameSize_Handler ()
		{
			if (cb_setAdFrameSize_Lcom_socdm_d_adgeneration_ADG_AdFrameSize_ == null)
				cb_setAdFrameSize_Lcom_socdm_d_adgeneration_ADG_AdFrameSize_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetAdFrameSize_Lcom_socdm_d_adgeneration_ADG_AdFrameSize_);
			return cb_setAdFrameSize_Lcom_socdm_d_adgeneration_ADG_AdFrameSize_;
		}

		/// <summary>
		/// Java entry point receiving an ADG$AdFrameSize reference.
		/// </summary>
		static void n_SetAdFrameSize_Lcom_socdm_d_adgeneration_ADG_AdFrameSize_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Wraps the borrowed enum constant as AdFrameSize.
			global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize p0 = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetAdFrameSize (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setAdFrameSize(AdFrameSize).
		/// </summary>
		static IntPtr id_setAdFrameSize_Lcom_socdm_d_adgeneration_ADG_AdFrameSize_;
		/// <summary>
		/// Takes an AdFrameSize, which callers obtain from the nested class's constant properties,
		/// ValueOf, Values or SetSize.
		/// </summary>
		[Register ("setAdFrameSize", "(Lcom/socdm/d/adgeneration/ADG$AdFrameSize;)V", "GetSetAdFrameSize_Lcom_socdm_d_adgeneration_ADG_AdFrameSize_Handler")]
		public virtual unsafe void SetAdFrameSize (global::Com.Socdm.D.Adgeneration.ADG.AdFrameSize p0)
		{
			// Looked up on the first call.
			if (id_setAdFrameSize_Lcom_socdm_d_adgeneration_ADG_AdFrameSize_ == IntPtr.Zero)
				id_setAdFrameSize_Lcom_socdm_d_adgeneration_ADG_AdFrameSize_ = JNIEnv.GetMethodID (class_ref, "setAdFrameSize", "(Lcom/socdm/d/adgeneration/ADG$AdFrameSize;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// The constant's existing handle is passed; null becomes a Java null.
				__args [0] = new JValue ((object) p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setAdFrameSize_Lcom_socdm_d_adgeneration_ADG_AdFrameSize_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setAdFrameSize_Lcom_socdm_d_adgeneration_ADG_AdFrameSize_, __args);
			} finally {
				// Keeps the enum wrapper alive while Java uses its handle.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate that backs setAdScale for managed subclasses.
		/// </summary>
		static Delegate cb_setAdScale_D;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method; the delegate shape takes a double.
		/// </summary>
		static Delegate GetSetAdScale_DHandler ()
		{
			if (cb_setAdScale_D == null)
				cb_setAdScale_D = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPD_V) n_SetAdScale_D);
			return cb_setAdScale_D;
		}

		/// <summary>
		/// Java entry point receiving a Java double.
		/// </summary>
		static void n_SetAdScale_D (IntPtr jnienv, IntPtr native__this, double p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards the double to the virtual managed method.
			__this.SetAdScale (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setAdScale(double).
		/// </summary>
		static IntPtr id_setAdScale_D;
		/// <summary>
		/// Passes a double; the JNI signature uses D, so the JValue must hold a double rather than
		/// a float.
		/// </summary>
		[Register ("setAdScale", "(D)V", "GetSetAdScale_DHandler")]
		public virtual unsafe void SetAdScale (double p0)
		{
			// Looked up on the first call.
			if (id_setAdScale_D == IntPtr.Zero)
				id_setAdScale_D = JNIEnv.GetMethodID (class_ref, "setAdScale", "(D)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// The double goes into the slot unchanged.
				__args [0] = new JValue (p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setAdScale_D, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setAdScale_D, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs setAutomaticallyRemoveOnReload for managed subclasses.
		/// </summary>
		static Delegate cb_setAutomaticallyRemoveOnReload_Landroid_view_View_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetAutomaticallyRemoveOnReload_Landroid_view_View_Handler ()
		{
			if (cb_setAutomaticallyRemoveOnReload_Landroid_view_View_ == null)
				cb_setAutomaticallyRemoveOnReload_Landroid_view_View_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetAutomaticallyRemoveOnReload_Landroid_view_View_);
			return cb_setAutomaticallyRemoveOnReload_Landroid_view_View_;
		}

		/// <summary>
		/// Java entry point receiving a View reference.
		/// </summary>
		static void n_SetAutomaticallyRemoveOnReload_Landroid_view_View_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Wraps the borrowed View.
			global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetAutomaticallyRemoveOnReload (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setAutomaticallyRemoveOnReload(View).
		/// </summary>
		static IntPtr id_setAutomaticallyRemoveOnReload_Landroid_view_View_;
		/// <summary>
		/// Hands a View to the Java method; any later handling of that View is done by Java.
		/// </summary>
		[Register ("setAutomaticallyRemoveOnReload", "(Landroid/view/View;)V", "GetSetAutomaticallyRemoveOnReload_Landroid_view_View_Handler")]
		public virtual unsafe void SetAutomaticallyRemoveOnReload (global::Android.Views.View p0)
		{
			// Looked up on the first call.
			if (id_setAutomaticallyRemoveOnReload_Landroid_view_View_ == IntPtr.Zero)
				id_setAutomaticallyRemoveOnReload_Landroid_view_View_ = JNIEnv.GetMethodID (class_ref, "setAutomaticallyRemoveOnReload", "(Landroid/view/View;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// A null View is sent as a Java null.
				__args [0] = new JValue ((object) p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setAutomaticallyRemoveOnReload_Landroid_view_View_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setAutomaticallyRemoveOnReload_Landroid_view_View_, __args);
			} finally {
				// Keeps the View wrapper alive through the call.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate that backs setContentUrl for managed subclasses.
		/// </summary>
		static Delegate cb_setContentUrl_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetContentUrl_Ljava_lang_String_Handler ()
		{
			if (cb_setContentUrl_Ljava_lang_String_ == null)
				cb_setContentUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetContentUrl_Ljava_lang_String_);
			return cb_setContentUrl_Ljava_lang_String_;
		}

		/// <summary>
		/// Java entry point receiving a string reference.
		/// </summary>
		static void n_SetContentUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Copies the string without taking over the caller's reference.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// Forwards the copy to the virtual managed method.
			__this.SetContentUrl (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setContentUrl(String).
		/// </summary>
		static IntPtr id_setContentUrl_Ljava_lang_String_;
		/// <summary>
		/// Sends a string to Java; the text is passed without any checking or reformatting here.
		/// </summary>
		[Register ("setContentUrl", "(Ljava/lang/String;)V", "GetSetContentUrl_Ljava_lang_String_Handler")]
		public virtual unsafe void SetContentUrl (string p0)
		{
			// Looked up on the first call.
			if (id_setContentUrl_Ljava_lang_String_ == IntPtr.Zero)
				id_setContentUrl_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setContentUrl", "(Ljava/lang/String;)V");
			// New Java string, released in the finally.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setContentUrl_Ljava_lang_String_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setContentUrl_Ljava_lang_String_, __args);
			} finally {
				// Releases the temporary string reference even when Java throws.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Delegate that backs setDatabasePath for managed subclasses.
		/// </summary>
		static Delegate cb_setDatabasePath_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetDatabasePath_Ljava_lang_String_Handler ()
		{
			if (cb_setDatabasePath_Ljava_lang_String_ == null)
				cb_setDatabasePath_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetDatabasePath_Ljava_lang_String_);
			return cb_setDatabasePath_Ljava_lang_String_;
		}

		/// <summary>
		/// Java entry point receiving a string reference.
		/// </summary>
		static void n_SetDatabasePath_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Copies the string with DoNotTransfer.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetDatabasePath (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setDatabasePath(String).
		/// </summary>
		static IntPtr id_setDatabasePath_Ljava_lang_String_;
		/// <summary>
		/// Passes the string as given; whether it is a usable path is checked, if at all, by the
		/// Java side.
		/// </summary>
		[Register ("setDatabasePath", "(Ljava/lang/String;)V", "GetSetDatabasePath_Ljava_lang_String_Handler")]
		public virtual unsafe void SetDatabasePath (string p0)
		{
			// Looked up on the first call.
			if (id_setDatabasePath_Ljava_lang_String_ == IntPtr.Zero)
				id_setDatabasePath_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setDatabasePath", "(Ljava/lang/String;)V");
			// Creates the Java string before the try so that the finally can always release it.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setDatabasePath_Ljava_lang_String_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setDatabasePath_Ljava_lang_String_, __args);
			} finally {
				// Deletes the temporary string reference.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Delegate that backs setDivideShowing for managed subclasses.
		/// </summary>
		static Delegate cb_setDivideShowing_Z;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetDivideShowing_ZHandler ()
		{
			if (cb_setDivideShowing_Z == null)
				cb_setDivideShowing_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetDivideShowing_Z);
			return cb_setDivideShowing_Z;
		}

		/// <summary>
		/// Java entry point receiving a boolean.
		/// </summary>
		static void n_SetDivideShowing_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetDivideShowing (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setDivideShowing(boolean).
		/// </summary>
		static IntPtr id_setDivideShowing_Z;
		/// <summary>
		/// A write-only flag from the managed side; no getter for it is bound in this class.
		/// </summary>
		[Register ("setDivideShowing", "(Z)V", "GetSetDivideShowing_ZHandler")]
		public virtual unsafe void SetDivideShowing (bool p0)
		{
			// Looked up on the first call.
			if (id_setDivideShowing_Z == IntPtr.Zero)
				id_setDivideShowing_Z = JNIEnv.GetMethodID (class_ref, "setDivideShowing", "(Z)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// One boolean slot for (Z)V.
				__args [0] = new JValue (p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setDivideShowing_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setDivideShowing_Z, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs setEnableMraidMode for managed subclasses.
		/// </summary>
		static Delegate cb_setEnableMraidMode_Ljava_lang_Boolean_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method; the delegate takes a reference, not a primitive boolean.
		/// </summary>
		static Delegate GetSetEnableMraidMode_Ljava_lang_Boolean_Handler ()
		{
			if (cb_setEnableMraidMode_Ljava_lang_Boolean_ == null)
				cb_setEnableMraidMode_Ljava_lang_Boolean_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetEnableMraidMode_Ljava_lang_Boolean_);
			return cb_setEnableMraidMode_Ljava_lang_Boolean_;
		}

		/// <summary>
		/// Java entry point receiving a java.lang.Boolean reference.
		/// </summary>
		static void n_SetEnableMraidMode_Ljava_lang_Boolean_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Wraps the boxed Boolean; a Java null stays null rather than becoming false.
			global::Java.Lang.Boolean p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Boolean> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetEnableMraidMode (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setEnableMraidMode(Boolean).
		/// </summary>
		static IntPtr id_setEnableMraidMode_Ljava_lang_Boolean_;
		/// <summary>
		/// The parameter is the boxed Java.Lang.Boolean, so callers wrap a bool first, and null is
		/// a third value distinct from true and false.
		/// </summary>
		[Register ("setEnableMraidMode", "(Ljava/lang/Boolean;)V", "GetSetEnableMraidMode_Ljava_lang_Boolean_Handler")]
		public virtual unsafe void SetEnableMraidMode (global::Java.Lang.Boolean p0)
		{
			// Looked up on the first call.
			if (id_setEnableMraidMode_Ljava_lang_Boolean_ == IntPtr.Zero)
				id_setEnableMraidMode_Ljava_lang_Boolean_ = JNIEnv.GetMethodID (class_ref, "setEnableMraidMode", "(Ljava/lang/Boolean;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// The Boolean's handle is passed, or a Java null.
				__args [0] = new JValue ((object) p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setEnableMraidMode_Ljava_lang_Boolean_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setEnableMraidMode_Ljava_lang_Boolean_, __args);
			} finally {
				// Keeps the Boolean wrapper alive during the call.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate that backs setEnableUnifiedNativeAd for managed subclasses.
		/// </summary>
		static Delegate cb_setEnableUnifiedNativeAd_Z;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetEnableUnifiedNativeAd_ZHandler ()
		{
			if (cb_setEnableUnifiedNativeAd_Z == null)
				cb_setEnableUnifiedNativeAd_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetEnableUnifiedNativeAd_Z);
			return cb_setEnableUnifiedNativeAd_Z;
		}

		/// <summary>
		/// Java entry point receiving a boolean.
		/// </summary>
		static void n_SetEnableUnifiedNativeAd_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetEnableUnifiedNativeAd (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setEnableUnifiedNativeAd(boolean).
		/// </summary>
		static IntPtr id_setEnableUnifiedNativeAd_Z;
		/// <summary>
		/// Writes a flag through a method call; the read side in this class is the separate
		/// IsUnifiedNativeAd property, bound to a different Java method.
		/// </summary>
		[Register ("setEnableUnifiedNativeAd", "(Z)V", "GetSetEnableUnifiedNativeAd_ZHandler")]
		public virtual unsafe void SetEnableUnifiedNativeAd (bool p0)
		{
			// Looked up on the first call.
			if (id_setEnableUnifiedNativeAd_Z == IntPtr.Zero)
				id_setEnableUnifiedNativeAd_Z = JNIEnv.GetMethodID (class_ref, "setEnableUnifiedNativeAd", "(Z)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// One boolean slot.
				__args [0] = new JValue (p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setEnableUnifiedNativeAd_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setEnableUnifiedNativeAd_Z, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs setExpandFrame for managed subclasses.
		/// </summary>
		static Delegate cb_setExpandFrame_Z;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetExpandFrame_ZHandler ()
		{
			if (cb_setExpandFrame_Z == null)
				cb_setExpandFrame_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetExpandFrame_Z);
			return cb_setExpandFrame_Z;
		}

		/// <summary>
		/// Java entry point receiving a boolean.
		/// </summary>
		static void n_SetExpandFrame_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetExpandFrame (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setExpandFrame(boolean).
		/// </summary>
		static IntPtr id_setExpandFrame_Z;
		/// <summary>
		/// Write-only boolean setting passed straight to Java.
		/// </summary>
		[Register ("setExpandFrame", "(Z)V", "GetSetExpandFrame_ZHandler")]
		public virtual unsafe void SetExpandFrame (bool p0)
		{
			// Looked up on the first call.
			if (id_setExpandFrame_Z == IntPtr.Zero)
				id_setExpandFrame_Z = JNIEnv.GetMethodID (class_ref, "setExpandFrame", "(Z)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// The bool is stored as a JNI boolean.
				__args [0] = new JValue (p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setExpandFrame_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setExpandFrame_Z, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs setFillerLimit for managed subclasses.
		/// </summary>
		static Delegate cb_setFillerLimit_I;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method; the delegate takes an int.
		/// </summary>
		static Delegate GetSetFillerLimit_IHandler ()
		{
			if (cb_setFillerLimit_I == null)
				cb_setFillerLimit_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetFillerLimit_I);
			return cb_setFillerLimit_I;
		}

		/// <summary>
		/// Java entry point receiving an int.
		/// </summary>
		static void n_SetFillerLimit_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetFillerLimit (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setFillerLimit(int).
		/// </summary>
		static IntPtr id_setFillerLimit_I;
		/// <summary>
		/// Passes the int unchanged; zero, negative or very large values are not filtered here and
		/// reach Java as given.
		/// </summary>
		[Register ("setFillerLimit", "(I)V", "GetSetFillerLimit_IHandler")]
		public virtual unsafe void SetFillerLimit (int p0)
		{
			// Looked up on the first call.
			if (id_setFillerLimit_I == IntPtr.Zero)
				id_setFillerLimit_I = JNIEnv.GetMethodID (class_ref, "setFillerLimit", "(I)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// One int slot.
				__args [0] = new JValue (p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setFillerLimit_I, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setFillerLimit_I, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs setFillerRetry for managed subclasses.
		/// </summary>
		static Delegate cb_setFillerRetry_Z;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetFillerRetry_ZHandler ()
		{
			if (cb_setFillerRetry_Z == null)
				cb_setFillerRetry_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetFillerRetry_Z);
			return cb_setFillerRetry_Z;
		}

		/// <summary>
		/// Java entry point receiving a boolean.
		/// </summary>
		static void n_SetFillerRetry_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetFillerRetry (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setFillerRetry(boolean).
		/// </summary>
		static IntPtr id_setFillerRetry_Z;
		/// <summary>
		/// Boolean setting sent to Java; no managed getter exists for it.
		/// </summary>
		[Register ("setFillerRetry", "(Z)V", "GetSetFillerRetry_ZHandler")]
		public virtual unsafe void SetFillerRetry (bool p0)
		{
			// Looked up on the first call.
			if (id_setFillerRetry_Z == IntPtr.Zero)
				id_setFillerRetry_Z = JNIEnv.GetMethodID (class_ref, "setFillerRetry", "(Z)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// One boolean slot.
				__args [0] = new JValue (p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setFillerRetry_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setFillerRetry_Z, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs setFlexibleWidth for managed subclasses.
		/// </summary>
		static Delegate cb_setFlexibleWidth_F;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method; the delegate takes a float.
		/// </summary>
		static Delegate GetSetFlexibleWidth_FHandler ()
		{
			if (cb_setFlexibleWidth_F == null)
				cb_setFlexibleWidth_F = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPF_V) n_SetFlexibleWidth_F);
			return cb_setFlexibleWidth_F;
		}

		/// <summary>
		/// Java entry point receiving a Java float.
		/// </summary>
		static void n_SetFlexibleWidth_F (IntPtr jnienv, IntPtr native__this, float p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetFlexibleWidth (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setFlexibleWidth(float).
		/// </summary>
		static IntPtr id_setFlexibleWidth_F;
		/// <summary>
		/// Takes a float to match the F in the JNI signature; a double value has to be narrowed by
		/// the caller before the call.
		/// </summary>
		[Register ("setFlexibleWidth", "(F)V", "GetSetFlexibleWidth_FHandler")]
		public virtual unsafe void SetFlexibleWidth (float p0)
		{
			// Looked up on the first call.
			if (id_setFlexibleWidth_F == IntPtr.Zero)
				id_setFlexibleWidth_F = JNIEnv.GetMethodID (class_ref, "setFlexibleWidth", "(F)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// The float goes into the slot as a JNI float.
				__args [0] = new JValue (p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setFlexibleWidth_F, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setFlexibleWidth_F, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs setInformationIconViewDefault for managed subclasses.
		/// </summary>
		static Delegate cb_setInformationIconViewDefault_Z;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetInformationIconViewDefault_ZHandler ()
		{
			if (cb_setInformationIconViewDefault_Z == null)
				cb_setInformationIconViewDefault_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetInformationIconViewDefault_Z);
			return cb_setInformationIconViewDefault_Z;
		}

		/// <summary>
		/// Java entry point receiving a boolean.
		/// </summary>
		static void n_SetInformationIconViewDefault_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetInformationIconViewDefault (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setInformationIconViewDefault(boolean).
		/// </summary>
		static IntPtr id_setInformationIconViewDefault_Z;
		/// <summary>
		/// Boolean setting forwarded to Java unchanged.
		/// </summary>
		[Register ("setInformationIconViewDefault", "(Z)V", "GetSetInformationIconViewDefault_ZHandler")]
		public virtual unsafe void SetInformationIconViewDefault (bool p0)
		{
			// Looked up on the first call.
			if (id_setInformationIconViewDefault_Z == IntPtr.Zero)
				id_setInformationIconViewDefault_Z = JNIEnv.GetMethodID (class_ref, "setInformationIconViewDefault", "(Z)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// One boolean slot.
				__args [0] = new JValue (p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setInformationIconViewDefault_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setInformationIconViewDefault_Z, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs setIsInterstitial for managed subclasses.
		/// </summary>
		static Delegate cb_setIsInterstitial_Z;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetIsInterstitial_ZHandler ()
		{
			if (cb_setIsInterstitial_Z == null)
				cb_setIsInterstitial_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetIsInterstitial_Z);
			return cb_setIsInterstitial_Z;
		}

		/// <summary>
		/// Java entry point receiving a boolean.
		/// </summary>
		static void n_SetIsInterstitial_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetIsInterstitial (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setIsInterstitial(boolean).
		/// </summary>
		static IntPtr id_setIsInterstitial_Z;
		/// <summary>
		/// Boolean flag sent to Java; this class binds no matching getter.
		/// </summary>
		[Register ("setIsInterstitial", "(Z)V", "GetSetIsInterstitial_ZHandler")]
		public virtual unsafe void SetIsInterstitial (bool p0)
		{
			// Looked up on the first call.
			if (id_setIsInterstitial_Z == IntPtr.Zero)
				id_setIsInterstitial_Z = JNIEnv.GetMethodID (class_ref, "setIsInterstitial", "(Z)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// One boolean slot.
				__args [0] = new JValue (p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setIsInterstitial_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setIsInterstitial_Z, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs setMiddleware for managed subclasses.
		/// </summary>
		static Delegate cb_setMiddleware_Lcom_socdm_d_adgeneration_ADGConsts_ADGMiddleware_;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetMiddleware_Lcom_socdm_d_adgeneration_ADGConsts_ADGMiddleware_Handler ()
		{
			if (cb_setMiddleware_Lcom_socdm_d_adgeneration_ADGConsts_ADGMiddleware_ == null)
				cb_setMiddleware_Lcom_socdm_d_adgeneration_ADGConsts_ADGMiddleware_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetMiddleware_Lcom_socdm_d_adgeneration_ADGConsts_ADGMiddleware_);
			return cb_setMiddleware_Lcom_socdm_d_adgeneration_ADGConsts_ADGMiddleware_;
		}

		/// <summary>
		/// Java entry point receiving an ADGConsts$ADGMiddleware reference.
		/// </summary>
		static void n_SetMiddleware_Lcom_socdm_d_adgeneration_ADGConsts_ADGMiddleware_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Wraps the borrowed enum constant.
			global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware p0 = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetMiddleware (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setMiddleware(ADGMiddleware).
		/// </summary>
		static IntPtr id_setMiddleware_Lcom_socdm_d_adgeneration_ADGConsts_ADGMiddleware_;
		/// <summary>
		/// Takes an ADGConsts.ADGMiddleware constant, passed to Java by its existing handle.
		/// </summary>
		[Register ("setMiddleware", "(Lcom/socdm/d/adgeneration/ADGConsts$ADGMiddleware;)V", "GetSetMiddleware_Lcom_socdm_d_adgeneration_ADGConsts_ADGMiddleware_Handler")]
		public virtual unsafe void SetMiddleware (global::Com.Socdm.D.Adgeneration.ADGConsts.ADGMiddleware p0)
		{
			// Looked up on the first call.
			if (id_setMiddleware_Lcom_socdm_d_adgeneration_ADGConsts_ADGMiddleware_ == IntPtr.Zero)
				id_setMiddleware_Lcom_socdm_d_adgeneration_ADGConsts_ADGMiddleware_ = JNIEnv.GetMethodID (class_ref, "setMiddleware", "(Lcom/socdm/d/adgeneration/ADGConsts$ADGMiddleware;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// A null constant becomes a Java null.
				__args [0] = new JValue ((object) p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setMiddleware_Lcom_socdm_d_adgeneration_ADGConsts_ADGMiddleware_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setMiddleware_Lcom_socdm_d_adgeneration_ADGConsts_ADGMiddleware_, __args);
			} finally {
				// Keeps the enum wrapper alive during the call.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate that backs setPreLoad for managed subclasses.
		/// </summary>
		static Delegate cb_setPreLoad_Z;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetPreLoad_ZHandler ()
		{
			if (cb_setPreLoad_Z == null)
				cb_setPreLoad_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetPreLoad_Z);
			return cb_setPreLoad_Z;
		}

		/// <summary>
		/// Java entry point receiving a boolean.
		/// </summary>
		static void n_SetPreLoad_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetPreLoad (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setPreLoad(boolean).
		/// </summary>
		static IntPtr id_setPreLoad_Z;
		/// <summary>
		/// Boolean setting forwarded to Java.
		/// </summary>
		[Register ("setPreLoad", "(Z)V", "GetSetPreLoad_ZHandler")]
		public virtual unsafe void SetPreLoad (bool p0)
		{
			// Looked up on the first call.
			if (id_setPreLoad_Z == IntPtr.Zero)
				id_setPreLoad_Z = JNIEnv.GetMethodID (class_ref, "setPreLoad", "(Z)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// One boolean slot.
				__args [0] = new JValue (p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setPreLoad_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setPreLoad_Z, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs setPreventAccidentalClick for managed subclasses.
		/// </summary>
		static Delegate cb_setPreventAccidentalClick_Z;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetPreventAccidentalClick_ZHandler ()
		{
			if (cb_setPreventAccidentalClick_Z == null)
				cb_setPreventAccidentalClick_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetPreventAccidentalClick_Z);
			return cb_setPreventAccidentalClick_Z;
		}

		/// <summary>
		/// Java entry point receiving a boolean.
		/// </summary>
		static void n_SetPreventAccidentalClick_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetPreventAccidentalClick (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setPreventAccidentalClick(boolean).
		/// </summary>
		static IntPtr id_setPreventAccidentalClick_Z;
		/// <summary>
		/// Boolean setting forwarded to Java unchanged.
		/// </summary>
		[Register ("setPreventAccidentalClick", "(Z)V", "GetSetPreventAccidentalClick_ZHandler")]
		public virtual unsafe void SetPreventAccidentalClick (bool p0)
		{
			// Looked up on the first call.
			if (id_setPreventAccidentalClick_Z == IntPtr.Zero)
				id_setPreventAccidentalClick_Z = JNIEnv.GetMethodID (class_ref, "setPreventAccidentalClick", "(Z)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// One boolean slot.
				__args [0] = new JValue (p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setPreventAccidentalClick_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setPreventAccidentalClick_Z, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs setReloadWithVisibilityChanged for managed subclasses.
		/// </summary>
		static Delegate cb_setReloadWithVisibilityChanged_Z;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetReloadWithVisibilityChanged_ZHandler ()
		{
			if (cb_setReloadWithVisibilityChanged_Z == null)
				cb_setReloadWithVisibilityChanged_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetReloadWithVisibilityChanged_Z);
			return cb_setReloadWithVisibilityChanged_Z;
		}

		/// <summary>
		/// Java entry point receiving a boolean.
		/// </summary>
		static void n_SetReloadWithVisibilityChanged_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetReloadWithVisibilityChanged (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setReloadWithVisibilityChanged(boolean).
		/// </summary>
		static IntPtr id_setReloadWithVisibilityChanged_Z;
		/// <summary>
		/// Boolean setting; any reaction to view visibility happens in the Java class, not in this
		/// wrapper.
		/// </summary>
		[Register ("setReloadWithVisibilityChanged", "(Z)V", "GetSetReloadWithVisibilityChanged_ZHandler")]
		public virtual unsafe void SetReloadWithVisibilityChanged (bool p0)
		{
			// Looked up on the first call.
			if (id_setReloadWithVisibilityChanged_Z == IntPtr.Zero)
				id_setReloadWithVisibilityChanged_Z = JNIEnv.GetMethodID (class_ref, "setReloadWithVisibilityChanged", "(Z)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// One boolean slot.
				__args [0] = new JValue (p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setReloadWithVisibilityChanged_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setReloadWithVisibilityChanged_Z, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs setStorageEnabled for managed subclasses.
		/// </summary>
		static Delegate cb_setStorageEnabled_Z;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetStorageEnabled_ZHandler ()
		{
			if (cb_setStorageEnabled_Z == null)
				cb_setStorageEnabled_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetStorageEnabled_Z);
			return cb_setStorageEnabled_Z;
		}

		/// <summary>
		/// Java entry point receiving a boolean.
		/// </summary>
		static void n_SetStorageEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetStorageEnabled (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setStorageEnabled(boolean).
		/// </summary>
		static IntPtr id_setStorageEnabled_Z;
		/// <summary>
		/// Boolean setting forwarded to Java; it has no managed getter.
		/// </summary>
		[Register ("setStorageEnabled", "(Z)V", "GetSetStorageEnabled_ZHandler")]
		public virtual unsafe void SetStorageEnabled (bool p0)
		{
			// Looked up on the first call.
			if (id_setStorageEnabled_Z == IntPtr.Zero)
				id_setStorageEnabled_Z = JNIEnv.GetMethodID (class_ref, "setStorageEnabled", "(Z)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// One boolean slot.
				__args [0] = new JValue (p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setStorageEnabled_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setStorageEnabled_Z, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs setUsePartsResponse for managed subclasses.
		/// </summary>
		static Delegate cb_setUsePartsResponse_Z;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetSetUsePartsResponse_ZHandler ()
		{
			if (cb_setUsePartsResponse_Z == null)
				cb_setUsePartsResponse_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetUsePartsResponse_Z);
			return cb_setUsePartsResponse_Z;
		}

		/// <summary>
		/// Java entry point receiving a boolean.
		/// </summary>
		static void n_SetUsePartsResponse_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual managed method.
			__this.SetUsePartsResponse (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setUsePartsResponse(boolean).
		/// </summary>
		static IntPtr id_setUsePartsResponse_Z;
		/// <summary>
		/// Boolean setting forwarded to Java unchanged.
		/// </summary>
		[Register ("setUsePartsResponse", "(Z)V", "GetSetUsePartsResponse_ZHandler")]
		public virtual unsafe void SetUsePartsResponse (bool p0)
		{
			// Looked up on the first call.
			if (id_setUsePartsResponse_Z == IntPtr.Zero)
				id_setUsePartsResponse_Z = JNIEnv.GetMethodID (class_ref, "setUsePartsResponse", "(Z)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// One boolean slot.
				__args [0] = new JValue (p0);

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setUsePartsResponse_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setUsePartsResponse_Z, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs setWaitShowing for managed subclasses.
		/// </summary>
		static Delegate cb_setWaitShowing;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method; despite the set prefix, the delegate shape takes no
		/// argument.
		/// </summary>
		static Delegate GetSetWaitShowingHandler ()
		{
			if (cb_setWaitShowing == null)
				cb_setWaitShowing = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_SetWaitShowing);
			return cb_setWaitShowing;
		}

		/// <summary>
		/// Java entry point with no arguments.
		/// </summary>
		static void n_SetWaitShowing (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Invokes the virtual managed method.
			__this.SetWaitShowing ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for setWaitShowing()V.
		/// </summary>
		static IntPtr id_setWaitShowing;
		/// <summary>
		/// Named like a setter but takes no value; it only triggers the Java method.
		/// </summary>
		[Register ("setWaitShowing", "()V", "GetSetWaitShowingHandler")]
		public virtual unsafe void SetWaitShowing ()
		{
			// Looked up on the first call.
			if (id_setWaitShowing == IntPtr.Zero)
				id_setWaitShowing = JNIEnv.GetMethodID (class_ref, "setWaitShowing", "()V");
			try {

				// Dispatch by runtime type with no argument buffer.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setWaitShowing);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_setWaitShowing);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs show for managed subclasses.
		/// </summary>
		static Delegate cb_show;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetShowHandler ()
		{
			if (cb_show == null)
				cb_show = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Show);
			return cb_show;
		}

		/// <summary>
		/// Java entry point for an overridden Show.
		/// </summary>
		static void n_Show (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Invokes the virtual managed method.
			__this.Show ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for show()V.
		/// </summary>
		static IntPtr id_show;
		/// <summary>
		/// Forwards to the Java show; the wrapper adds no checks before the call.
		/// </summary>
		[Register ("show", "()V", "GetShowHandler")]
		public virtual unsafe void Show ()
		{
			// Looked up on the first call.
			if (id_show == IntPtr.Zero)
				id_show = JNIEnv.GetMethodID (class_ref, "show", "()V");
			try {

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_show);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_show);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs start for managed subclasses.
		/// </summary>
		static Delegate cb_start;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetStartHandler ()
		{
			if (cb_start == null)
				cb_start = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Start);
			return cb_start;
		}

		/// <summary>
		/// Java entry point for an overridden Start.
		/// </summary>
		static void n_Start (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Invokes the virtual managed method.
			__this.Start ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for start()V.
		/// </summary>
		static IntPtr id_start;
		/// <summary>
		/// Forwards to the Java start. Settings passed through the other methods are held in the
		/// Java object, so they are in place whenever this runs.
		/// </summary>
		[Register ("start", "()V", "GetStartHandler")]
		public virtual unsafe void Start ()
		{
			// Looked up on the first call.
			if (id_start == IntPtr.Zero)
				id_start = JNIEnv.GetMethodID (class_ref, "start", "()V");
			try {

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_start);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_start);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs stop for managed subclasses.
		/// </summary>
		static Delegate cb_stop;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetStopHandler ()
		{
			if (cb_stop == null)
				cb_stop = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Stop);
			return cb_stop;
		}

		/// <summary>
		/// Java entry point for an overridden Stop.
		/// </summary>
		static void n_Stop (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Invokes the virtual managed method.
			__this.Stop ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for stop()V.
		/// </summary>
		static IntPtr id_stop;
		/// <summary>
		/// Forwards to the Java stop with no arguments.
		/// </summary>
		[Register ("stop", "()V", "GetStopHandler")]
		public virtual unsafe void Stop ()
		{
			// Looked up on the first call.
			if (id_stop == IntPtr.Zero)
				id_stop = JNIEnv.GetMethodID (class_ref, "stop", "()V");
			try {

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_stop);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_stop);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs stopAutomaticLoad for managed subclasses.
		/// </summary>
		static Delegate cb_stopAutomaticLoad;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetStopAutomaticLoadHandler ()
		{
			if (cb_stopAutomaticLoad == null)
				cb_stopAutomaticLoad = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_StopAutomaticLoad);
			return cb_stopAutomaticLoad;
		}

		/// <summary>
		/// Java entry point with no arguments.
		/// </summary>
		static void n_StopAutomaticLoad (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Invokes the virtual managed method.
			__this.StopAutomaticLoad ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for stopAutomaticLoad()V.
		/// </summary>
		static IntPtr id_stopAutomaticLoad;
		/// <summary>
		/// A separate Java method from stop; this class does not relate the two.
		/// </summary>
		[Register ("stopAutomaticLoad", "()V", "GetStopAutomaticLoadHandler")]
		public virtual unsafe void StopAutomaticLoad ()
		{
			// Looked up on the first call.
			if (id_stopAutomaticLoad == IntPtr.Zero)
				id_stopAutomaticLoad = JNIEnv.GetMethodID (class_ref, "stopAutomaticLoad", "()V");
			try {

				// Dispatch by runtime type.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_stopAutomaticLoad);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_stopAutomaticLoad);
			} finally {
			}
		}

		/// <summary>
		/// Delegate that backs updateView for managed subclasses.
		/// </summary>
		static Delegate cb_updateView;
#pragma warning disable 0169
		/// <summary>
		/// Handler named on the method.
		/// </summary>
		static Delegate GetUpdateViewHandler ()
		{
			if (cb_updateView == null)
				cb_updateView = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_UpdateView);
			return cb_updateView;
		}

		/// <summary>
		/// Java entry point for an overridden UpdateView.
		/// </summary>
		static void n_UpdateView (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Socdm.D.Adgeneration.ADG __this = global::Java.Lang.Object.GetObject<global::Com.Socdm.D.Adgeneration.ADG> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Invokes the virtual managed method.
			__this.UpdateView ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for updateView()V.
		/// </summary>
		static IntPtr id_updateView;
		/// <summary>
		/// Forwards to the Java updateView. Like the other View-related calls here, it is expected
		/// to run on the thread Java requires for view work, which this wrapper does not enforce.
		/// </summary>
		[Register ("updateView", "()V", "GetUpdateViewHandler")]
		public virtual unsafe void UpdateView ()
		{
			// Looked up on the first call.
			if (id_updateView == IntPtr.Zero)
				id_updateView = JNIEnv.GetMethodID (class_ref, "updateView", "()V");
			try {

				// The last use of the dispatch split: virtual for a plain ADG, nonvirtual against
				// ThresholdClass for a managed subclass.
				if (((global::Java.Lang.Object) this).GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_updateView);
				else
					JNIEnv.CallNonvirtualVoidMethod (((global::Java.Lang.Object) this).Handle, ThresholdClass, id_updateView);
			} finally {
			}
		}

	}
}

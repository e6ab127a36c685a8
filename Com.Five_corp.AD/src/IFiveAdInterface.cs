/*
 * Managed view of a Java ad object. Each property accessor and method carries a Register attribute
 * with three parts: the Java method name, its JNI signature, and a connector naming a handler
 * method on the invoker type in the named assembly. Callers can read the ad's slot, tag,
 * parameter, creative type, sound flag, listener and state, switch sound with EnableSound, and
 * request a load with LoadAd.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Five_corp.AD
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdInterface']"
	[Register ("com/five_corp/ad/FiveAdInterface", "", "Com.Five_corp.AD.IFiveAdInterfaceInvoker")]
	public interface IFiveAdInterface : IJavaObject, IDisposable {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdInterface']/method[@name='getAdParameter' and count(parameter)=0]"
		string AdParameter {
			// The signature "()Ljava/lang/String;" means no arguments and a java.lang.String
			// result, which arrives as a managed string.
			[Register ("getAdParameter", "()Ljava/lang/String;", "GetGetAdParameterHandler:Com.Five_corp.AD.IFiveAdInterfaceInvoker, Garvivik.Client.Droid.FiveAd")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdInterface']/method[@name='getCreativeType' and count(parameter)=0]"
		global::Com.Five_corp.AD.CreativeType CreativeType {
			// The result is a Java object reference, which the binding wraps as the CreativeType
			// peer rather than as a managed enum value.
			[Register ("getCreativeType", "()Lcom/five_corp/ad/CreativeType;", "GetGetCreativeTypeHandler:Com.Five_corp.AD.IFiveAdInterfaceInvoker, Garvivik.Client.Droid.FiveAd")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdInterface']/method[@name='getFiveAdTag' and count(parameter)=0]"
		string FiveAdTag {
			// FiveAdTag is the only string property here with a setter, and its getter and setter
			// map to two separate Java methods.
			[Register ("getFiveAdTag", "()Ljava/lang/String;", "GetGetFiveAdTagHandler:Com.Five_corp.AD.IFiveAdInterfaceInvoker, Garvivik.Client.Droid.FiveAd")]
			get;
			// "(Ljava/lang/String;)V" takes one string and returns nothing.
			[Register ("setFiveAdTag", "(Ljava/lang/String;)V", "GetSetFiveAdTag_Ljava_lang_String_Handler:Com.Five_corp.AD.IFiveAdInterfaceInvoker, Garvivik.Client.Droid.FiveAd")]
			set;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdInterface']/method[@name='isSoundEnabled' and count(parameter)=0]"
		bool IsSoundEnabled {
			// "()Z" is a Java boolean result with no arguments.
			[Register ("isSoundEnabled", "()Z", "GetIsSoundEnabledHandler:Com.Five_corp.AD.IFiveAdInterfaceInvoker, Garvivik.Client.Droid.FiveAd")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdInterface']/method[@name='getListener' and count(parameter)=0]"
		global::Com.Five_corp.AD.IFiveAdListener Listener {
			// The listener is a Java interface reference, so a managed implementation given to the
			// setter crosses JNI as its Java peer.
			[Register ("getListener", "()Lcom/five_corp/ad/FiveAdListener;", "GetGetListenerHandler:Com.Five_corp.AD.IFiveAdInterfaceInvoker, Garvivik.Client.Droid.FiveAd")]
			get;
			[Register ("setListener", "(Lcom/five_corp/ad/FiveAdListener;)V", "GetSetListener_Lcom_five_corp_ad_FiveAdListener_Handler:Com.Five_corp.AD.IFiveAdInterfaceInvoker, Garvivik.Client.Droid.FiveAd")]
			set;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdInterface']/method[@name='getSlotId' and count(parameter)=0]"
		string SlotId {
			[Register ("getSlotId", "()Ljava/lang/String;", "GetGetSlotIdHandler:Com.Five_corp.AD.IFiveAdInterfaceInvoker, Garvivik.Client.Droid.FiveAd")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdInterface']/method[@name='getState' and count(parameter)=0]"
		global::Com.Five_corp.AD.FiveAdState State {
			// As with every accessor here, the connector points at a handler on
			// IFiveAdInterfaceInvoker, the same type named in the interface's own Register
			// attribute.
			[Register ("getState", "()Lcom/five_corp/ad/FiveAdState;", "GetGetStateHandler:Com.Five_corp.AD.IFiveAdInterfaceInvoker, Garvivik.Client.Droid.FiveAd")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdInterface']/method[@name='enableSound' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("enableSound", "(Z)V", "GetEnableSound_ZHandler:Com.Five_corp.AD.IFiveAdInterfaceInvoker, Garvivik.Client.Droid.FiveAd")]
		void EnableSound (bool p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdInterface']/method[@name='loadAd' and count(parameter)=0]"
		[Register ("loadAd", "()V", "GetLoadAdHandler:Com.Five_corp.AD.IFiveAdInterfaceInvoker, Garvivik.Client.Droid.FiveAd")]
		void LoadAd ();

	}
}

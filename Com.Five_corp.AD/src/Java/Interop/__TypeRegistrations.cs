/*
 * Registers a resolver for the com/five_corp/ad Java package so that the runtime can map Java
 * class names to managed types. The mapping table is built on the first lookup, and a Java name
 * with no entry resolves to null.
 */
using System;
using Android.Runtime;

namespace Java.Interop {
	class __TypeRegistrations {

		static string[] package_com_five_corp_ad_mappings;

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (
				new string[] {
					"com/five_corp/ad",
				},
				new Converter<string, Type>[] {
					lookup_com_five_corp_ad_package,
				}
			);
		}

		static System.Type Lookup (string[] mappings, string javaType)
		{
			string t = TypeManager.LookupTypeMapping (mappings, javaType);
			if (t == null)
				return null;
			return Type.GetType (t);
		}

		static Type lookup_com_five_corp_ad_package (string klass)
		{
			if (package_com_five_corp_ad_mappings == null) {
				// Each entry is a Java class name, a colon, then the managed type name that
				// Type.GetType resolves.
				package_com_five_corp_ad_mappings = new string[] {
					"com/five_corp/ad/FiveAdListener$ErrorCode:Com.Five_corp.AD.FiveAdListenerErrorCode",
				};
			}
			return Lookup (package_com_five_corp_ad_mappings, klass);
		}
	}
}

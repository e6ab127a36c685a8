/*
 * Registers a resolver for one Java package with TypeManager, which maps Java class names to .NET
 * types through a string table built on first lookup, then passed to TypeManager.LookupTypeMapping
 * and Type.GetType.
 */
using System.Runtime.CompilerServices;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;


using System;


using Object = Java.Lang.Object;
using Type = System.Type;
using Array = System.Array;

namespace Java.Interop {
	internal class __TypeRegistrations {
		/// <summary>
		/// Stays null until the first lookup fills it.
		/// </summary>
		static string[] package_com_amazon_device_ads_mappings;
		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (new string[]{"com/amazon/device/ads"},
					new System.Converter<string, Type>[]{lookup_com_amazon_device_ads_package});
		}

		static Type Lookup (string[] mappings, string javaType)
		{
				string nativeType = TypeManager.LookupTypeMapping (mappings, javaType);

				// An unmapped Java name yields null instead of a Type.
				if (nativeType == null)
					return null;

				return Type.GetType (nativeType);
		}

		static Type lookup_com_amazon_device_ads_package (string klass)
		{
				// Built lazily, so registration itself allocates no table.
				if (package_com_amazon_device_ads_mappings == null) {
					package_com_amazon_device_ads_mappings = new string[]{
						"com/amazon/device/ads/DTBAdLoader$Factory:Com.Amazon.Device.Ads.DTBAdLoaderFactory"
					};
				}
				return Lookup (package_com_amazon_device_ads_mappings, klass);
}

	}
}

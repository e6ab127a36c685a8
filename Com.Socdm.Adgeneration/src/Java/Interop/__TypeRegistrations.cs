using System;

namespace Java.Interop {

	// This class is generated from various different inputs in the MSBuild process,
	// and serves to ensure that the type lookup system has the latest informations.
	// You should never need to load an assembly into the `android` context manually.
	class __TypeRegistrations {

		/// <summary>
		/// Filled on the first lookup for this package, not at startup, so the mapping table costs
		/// nothing until the runtime asks for one of its classes.
		/// </summary>
		static string[] package_com_socdm_d_adgeneration_extra_gad_mappings;

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (
				new string[]{"com/socdm/d/adgeneration/extra/gad"}, new Converter<string, Type> [] {
					lookup_com_socdm_d_adgeneration_extra_gad_package
				}
			);
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			string type = TypeManager.LookupTypeMapping (mappings, javaType);
			// A null mapping means the Java class has no managed counterpart here, so null is
			// returned instead of passing it to Type.GetType.
			if (object.ReferenceEquals (type, null))
				return null;
			return Type.GetType (type);
		}

		static Type lookup_com_socdm_d_adgeneration_extra_gad_package (string klass)
		{
			if (package_com_socdm_d_adgeneration_extra_gad_mappings == null) {
				// Each entry is "java/path:Managed.Name"; only the Ad class is mapped.
				package_com_socdm_d_adgeneration_extra_gad_mappings = new string[]{
					"com/socdm/d/adgeneration/extra/gad/Ad:Com.Socdm.D.Adgeneration.Extra.Gad.Ad",
				};
			}
			return Lookup (package_com_socdm_d_adgeneration_extra_gad_mappings, klass);
		}
	}
}
#pragma warning restore 219, 414

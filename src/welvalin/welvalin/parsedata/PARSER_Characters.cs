/*
 * Serializable character definitions. Each character names its behaviour, class, portrait, prefab,
 * weapons and detection component as strings, and lists visual attributes, attributes and
 * components, where a component is just a class name.
 */
namespace welvalin.welvalin.parsedata
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Component base
	/// Used to be base of all components.
	/// </summary>
	[Serializable]
	public class ComponentJsonData
	{
		public string ClassName = string.Empty;
	}

	[Serializable]
	public class CharacterParseJsonData
	{
		public string Behaviour         = string.Empty;
		public string ClassName         = string.Empty;
		public string PortraitName      = string.Empty;
		public string PrefabName        = string.Empty;
		public string NameId            = string.Empty;
		public string GroupType         = string.Empty;

		/// <summary>
		/// Not serialized; starts at Max and stays there until code sets it, while GroupType holds
		/// the stored text.
		/// </summary>
		[NonSerialized]
		public GameEnums.GroupTypes Group = GameEnums.GroupTypes.Max;

		public string Weapon            = string.Empty;
		public string SecondaryWeapon   = string.Empty;
		public string DetectionComponentName = string.Empty;

		/// <summary>
		/// Visual and gameplay attributes share the same entry type.
		/// </summary>
		public List<AttributesJsonData>       VisualAttributes   = new List<AttributesJsonData>();
		public List<AttributesJsonData>       Attributes         = new List<AttributesJsonData>();

		public List<ComponentJsonData>        Components         = new List<ComponentJsonData>();
	}

	[Serializable]
	public class PARSERootCharactersJsonData
	{
		public List<CharacterParseJsonData> Characters = new List<CharacterParseJsonData>();
	}
}

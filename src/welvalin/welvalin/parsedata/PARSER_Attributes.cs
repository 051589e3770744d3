/*
 * Serializable attribute data: a root list of attribute entries, per-level upgrade steps and
 * values, and modifiers. Each modifier carries ids, a duration, a value and formula, attribute and
 * effect names as text.
 */
namespace welvalin.welvalin.parsedata
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	[Serializable]
	public class ParseAttributesData
	{
		public List<AttributesJsonData> Attributes = new List<AttributesJsonData>();
	}

	/// <summary>
	/// Weapon Updates
	/// </summary>
	[Serializable]
	public class LevelsAttributeJsonData
	{
		[SerializeField]
		public float IncreaseStep;
		[SerializeField]
		public float Value;
	}

	/// <summary>
	/// Generic Modifiers attributes for all weapons
	/// </summary>
	[Serializable]
	public class ModifierJsonData
	{
		public uint                        Id;
		public uint EntityId;

		public bool                        Overwrite    = false;
		public int                         TimeActive;
		public float                       Value;
		public string FormulaParsed = string.Empty;
		public string AttributeParsed = string.Empty;
		public string EffectNameParsed = string.Empty;

		/// <summary>
		/// Skipped by serialization and left at Max until code sets them; only the text forms above
		/// are stored.
		/// </summary>
		[NonSerialized]
		public GameEnums.AttributeType Attribute = GameEnums.AttributeType.Max;
		[NonSerialized]
		public GameEnums.AttributeFormulas Formula = GameEnums.AttributeFormulas.Max;
	}
}

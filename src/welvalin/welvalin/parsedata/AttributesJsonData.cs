namespace welvalin.welvalin.parsedata
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// JSON form of one attribute; AttributeName and FormulaType are enum names.
	/// </summary>
	[Serializable]
	public class AttributesJsonData
	{
		public string AttributeName = string.Empty;
		public string FormulaType   = string.Empty;
		public float  Value;
		public float  MinValue;
		public float  MaxValue;
		public int    Cost;
		public List<LevelsAttributeJsonData> UpdateLevels = new List<LevelsAttributeJsonData>();
	}
}

/*
 * Serializable root holding a list of components, each a class name.
 */
namespace welvalin.welvalin.parsedata
{
	using System;
	using System.Collections.Generic;

	[Serializable]
	public class PARSERootComponentsJsonData
	{
		public List<ComponentJsonData> Components = new List<ComponentJsonData>();
	}
}

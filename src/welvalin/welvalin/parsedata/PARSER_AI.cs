/*
 * Serializable AI configuration tree: a root list of state sets, each with states that carry a
 * Number, decisions and actions. Decisions and actions name a class and keep their parameters as
 * unparsed strings.
 */
namespace welvalin.welvalin.parsedata
{
	using System;
	using System.Collections.Generic;

	// AI

	[Serializable]
	public class PARSERootAIData
	{
		public List<AiStatesJsonData> AI = new List<AiStatesJsonData>();
	}

	[Serializable]
	public class AiStatesJsonData
	{
		public string              Id;
		public List<AiDataJson> States = new List<AiDataJson>();
	}

	[Serializable]
	public class AiDataJson
	{
		public string                       Id;
		public int                       Number;
		/// <summary>
		/// These lists are created up front, so a fresh instance starts with empty lists rather
		/// than null.
		/// </summary>
		public List<AiDecisionsJsonData> Decisions   = new List<AiDecisionsJsonData>();
		public List<AiActionsJsonData>   Actions   = new List<AiActionsJsonData>();
	}

	[Serializable]
	public class AiDecisionsJsonData
	{
		public string       ClassName       = string.Empty;
		public List<string> ParametersToParse = new List<string>();
	}

	[Serializable]
	public class AiActionsJsonData
	{
		public string       ClassName         = string.Empty;
		public List<string> ParametersToParse = new List<string>();
	}
}

/*
 * Serializable game flow tree: the root holds one level flow, which lists flow steps. Each step
 * has an id, a loop flag and actions, and each action names a pool type, primary and secondary
 * totals, trigger conditions and results to run.
 */
namespace welvalin.welvalin.parsedata
{
	using System;
	using System.Collections.Generic;
	
	// Game Flow

	/// <summary>
	/// Triggers events
	/// </summary>
	[Serializable]
	public class TriggerConditionsData
	{
		/// <summary>
		/// Conditions and results both pair a class name with parameters kept as raw strings.
		/// </summary>
		public string       ClassName   = string.Empty;
		public List<string> ParametersToParse = new List<string>();
	}

	/// <summary>
	/// Result Action if the Condition is accomplished
	/// </summary>
	[Serializable]
	public class ResultOptionsData
	{
		public string ClassName            = string.Empty;
		public List<string> ParametersToParse = new List<string>();
	}
	
	[Serializable]
	public class PARSERootGameFlowData
	{
		public FlowJsonData LevelFlow   = new FlowJsonData();
	}

	// game flow
	[Serializable]
	public class FlowJsonData
	{
		public int                    Id   = 0;
		public List<GameFlowActionsData> Flow = new List<GameFlowActionsData>();
	}
	
	[Serializable]
	public class GameFlowActionsData
	{
		public string                    Id = string.Empty;
		public bool Loopable = false;
		public List<GameFlowJsonData> Actions = new List<GameFlowJsonData>();
	}

	/// <summary>
	/// Enemies features handled by each flow in the game
	/// </summary>
	[Serializable]
	public class GameFlowJsonData
	{
		public string                     Id;
		public string PoolTypeStr;
		public int    TotalPrimary   = 0;
		/// <summary>
		/// The defaults differ: the primary total starts at 0 and the secondary total at -1.
		/// </summary>
		public int    TotalSecondary = -1;
		public List<TriggerConditionsData> TriggerConditions = new List<TriggerConditionsData>();
		public List<ResultOptionsData>     ResultToExecute   = new List<ResultOptionsData>();
	}
}

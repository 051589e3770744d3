using System;
using UnityEngine;

namespace welvalin.welvalin.data
{
	/// <summary>
	/// This message sends the achievement that was unlocked. Useful to create popups.
	/// </summary>
	[System.Serializable]
	public class EG_MessageAchievementUnlocked : EG_Message
	{
		//----------------------------
		//  VARIABLES
		//----------------------------

		//---PUBLIC---
		public string InternalId
		{
			get;
			private set;
		}

		public string ExtraData
		{
			get;
			private set;
		}

		public bool UseTimer
		{
			get;
			private set;
		}

		//---PRIVATE---

		//---PROTECTED---


		//----------------------------
		//  FUNCTIONS
		//----------------------------

		//---PUBLIC---
		public EG_MessageAchievementUnlocked()
		{
			IsLocal = true;
			SenderId = 0;
		}

		public EG_MessageAchievementUnlocked(uint senderId) : base(senderId)
		{
		}

		/// <summary>
		/// Reuses one message instance by overwriting every field, and always marks it local.
		/// </summary>
		public void SetData(uint senderId, string internalId, string extraData, bool useTimer = false)
		{
			IsLocal = true;
			SenderId = senderId;
			InternalId = internalId;
			ExtraData = extraData;
			UseTimer = useTimer;
		}
		//---PRIVATE---
	}
}

/*
 * Tracks a play session's coins, statistics and current level. The coin balance is kept as coins
 * times a random multiplier, and every read and purchase divides the multiplier back out. Kill,
 * shot and objective counters only count up between resets. Objective totals and credit values are
 * set from outside and are never reset here. Init must run before any purchase, because it picks
 * the first multiplier and builds the level tracker; Restart clears only the four counters.
 */
using System;
using UnityEngine;

public class GameLogic {
	private readonly int currencyInitialValue = 1;
	
	/// <summary>
	/// Once Init has run, currency always equals coins times store, so the two are only ever
	/// written together.
	/// </summary>
	private int store;
	private int currency;
	
	private uint totalEnemiesDead;
	private uint totalShotsFired;
	private uint totalObjectivesCompleted;
	private uint totalSecondaryObjectivesCompleted;

	private uint creditsObjectives;
	private uint creditsSecondaryObjectives;

	private uint totalObjectives;
	private uint totalSecondaryObjectives;

	private LevelProgression levelProgression = new LevelProgression();
	
	private System.Random r = new System.Random();

	public uint GetTotalObjectives{
		get{
			return totalObjectives;
		}
	}

	public uint GetTotalSecondaryObjectives{
		get{
			return totalSecondaryObjectives;
		}
	}

	public uint GetCreditsObjectives{
		get{
			return creditsObjectives;
		}
	}

	public uint GetCreditsSecondaryObjectives{
		get{
			return creditsSecondaryObjectives;
		}
	}

	public uint GetTotalObjectivesCompleted{
		get{
			return totalObjectivesCompleted;
		}
	}

	public uint GetTotalSecondaryObjectivesCompleted{
		get{
			return totalSecondaryObjectivesCompleted;
		}
	}

	public uint GetTotalShotsFired{
		get{
			return totalShotsFired;
		}
	}

	public uint GetTotalEnemiesDead{
		get{
			return totalEnemiesDead;
		}
	}

	/// <summary>
	/// Before Init, store and currency are both 0, and the zero check avoids dividing by store.
	/// With eltadexMode set, this always returns 1000000.
	/// </summary>
	public int GetCoins {
		get {
			if(ValriRix.JSManager.Instance.eltadexMode)
				return 1000000;
			else if(currency == 0)
				return 0;
			else
				return currency / store;
		}
	}

	public welvalin.welvalin.data.LevelData GetLevelProgression{
		get{
			return levelProgression.GetCurrentLevel;
		}
	}

	public GameLogic(int value) {
		currencyInitialValue = value;
	}

	/// <summary>
	/// Random.Next excludes its upper bound, so the first multiplier is 1000 to 8999. With a start
	/// value of 5 and a store of 2000, currency is 10000 and GetCoins returns 5. A null level gives
	/// a tracker with a default LevelData.
	/// </summary>
	public void Init(welvalin.welvalin.data.LevelData level) {
		System.Random randomGenerator = new System.Random();
		store = randomGenerator.Next(1000, 9000);
		currency = currencyInitialValue * store;
		if(level == null)
			levelProgression = new LevelProgression();
		else
			levelProgression = new LevelProgression(level);
		totalEnemiesDead = 0;
		totalShotsFired = 0;
		totalObjectivesCompleted = 0;
		totalSecondaryObjectivesCompleted = 0;
	}

	public void Destroy(){
		levelProgression = null;
		totalEnemiesDead = 0;
		totalShotsFired = 0;
		totalObjectivesCompleted = 0;
		totalSecondaryObjectivesCompleted = 0;
	}

	public void Restart() {
		totalEnemiesDead = 0;
		totalShotsFired = 0;
		totalObjectivesCompleted = 0;
		totalSecondaryObjectivesCompleted = 0;
	}

	/// <summary>
	/// Compares the cost against unscaled coins, so a cost equal to the balance passes; eltadexMode
	/// passes any cost.
	/// </summary>
	public bool CheckIfCanBuy(int cost) {
		if(cost <= currency / store || ValriRix.JSManager.Instance.eltadexMode)
            return true;
		else
			return false;
	}

	/// <summary>
	/// A failed check does nothing and reports nothing.
	/// </summary>
	public void Buy(int cost) {
		if(cost <= currency / store || ValriRix.JSManager.Instance.eltadexMode)
            UpdateValue(-cost);
    }

	/// <summary>
	/// Unlike Buy, this passes cost to UpdateValue unchanged, so a positive value adds coins.
	/// </summary>
	public void NewSpecialPurchase(int cost) {
		UpdateValue(cost);
	}

	/// <summary>
	/// Unscales the balance, re-rolls the multiplier from 1000 to 5999 and rescales. Example:
	/// currency 10000 with store 2000 and value -3 gives 5 - 3 = 2 coins; a new store of 3000 makes
	/// currency 6000.
	/// </summary>
	private void UpdateValue(int value) {
		int realCurrency = currency / store;
		store = r.Next(1000, 6000);
        int newCurrency = realCurrency + value;

        currency = newCurrency*store;

	}

	//Level Progression
	public int GetNextLevel() {
		return levelProgression.GetNextLevelNumber;
	}

	public void UnlockLevel() {
		levelProgression.UnlockLevel();
	}

	public void ResetLevel() {
		levelProgression = new LevelProgression();
	}

	public void ResetToBeginning(welvalin.welvalin.data.LevelData level) {
		levelProgression.ResetToBeginning(level);
	}

	public void SetObjectives(uint value){
		totalObjectives = value;
	}

	public void SetSecondaryObjectives(uint value){
		totalSecondaryObjectives = value;
	}

	public void IncreaseEnemyDeadCounter(){
		totalEnemiesDead ++;
	}

	public void IncreasePlayerShoot(){
		totalShotsFired ++;
	}

	public void IncreaseObjectives(){
		totalObjectivesCompleted ++;
	}

	public void IncreaseSecondaryObjectives(){
		totalSecondaryObjectivesCompleted ++;
	}

	public void SetCreditsObjectives(uint value){
		creditsObjectives = value;
	}

	public void SetCreditsSecondaryObjectives(uint value){
		creditsSecondaryObjectives = value;
	}

	#region classes
	/// <summary>
	/// Holds one LevelData and replaces it with a new instance on every change instead of editing
	/// it.
	/// </summary>
	private class LevelProgression{
		private welvalin.welvalin.data.LevelData currentLevelData;

		public LevelProgression() {
			currentLevelData = new welvalin.welvalin.data.LevelData();
		}

		public LevelProgression(welvalin.welvalin.data.LevelData level) {
			currentLevelData = new welvalin.welvalin.data.LevelData(level);
		}

		/// <summary>
		/// Builds a LevelData from the current number, next number and names plus a final true,
		/// then stores a copy made by the copy constructor.
		/// </summary>
		public void UnlockLevel() {
			welvalin.welvalin.data.LevelData newData = new welvalin.welvalin.data.LevelData(GetLevelNumber,
                GetNextLevelNumber, GetLevelName, GetNextLevelName, true);
			currentLevelData = new welvalin.welvalin.data.LevelData(newData);
		}

		public void ResetToBeginning(welvalin.welvalin.data.LevelData level) {
			currentLevelData = new welvalin.welvalin.data.LevelData(level);
		}

		/// <summary>
		/// Returns the stored instance, which GetLevelProgression passes straight to callers.
		/// </summary>
		public welvalin.welvalin.data.LevelData GetCurrentLevel{
			get{
				return currentLevelData;
			}
		}

		public int GetLevelNumber {
			get{
				return currentLevelData.GetLevelNumber;
			}
		}

		public string GetLevelName {
			get{
				return currentLevelData.GetLevelName;
			}
		}

		public int GetNextLevelNumber {
			get{
				return currentLevelData.GetNextLevelNumber;
			}
		}

		public string GetNextLevelName {
			get{
				return currentLevelData.GetNextLevelName;
			}
		}

		public bool GetIsCompleted {
			get{
				return currentLevelData.GetIsCompleted;
			}
		}
	}
	#endregion
}

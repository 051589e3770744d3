/*
 * Runs the opening sequence of a boss level. ExecuteInstruction snapshots the characters' data,
 * blocks pausing and, after 0.1 s, sets up enemies, HUD and camera before fading out the loading
 * screen. The first character walks in along the level start point's path. When that walk ends,
 * the game pauses and the boss intro plays once, followed by a stage message, the intro-characters
 * screen and finally the swap of the character's components for player control, which reports
 * completion. Steps chain through timers and callbacks, and the most recent tracked timer ID is
 * kept in _timerId so that Destroy and OnRestart can stop it.
 */
namespace welvalin.welvalin.data
{

	using System;
	using System.Collections.Generic;
	using ui;
	using util;
	using core;
	using game;
	using UnityEngine;
    [System.Serializable]
	public class IntroLevelBossInstruction : Instruction
	{

		private GameplayController _gameplayController;

		private GameHudScreen _hudScreen;
		private readonly int _bossNum;
		/// <summary>
		/// Seconds added to the intro-characters screen's own open delay before that screen starts,
		/// after the boss intro.
		/// </summary>
		private readonly float _timeToWait;
		/// <summary>
		/// Holds only the latest StartTimerId result; the 0.1 s timer started in ExecuteInstruction
		/// is not tracked here.
		/// </summary>
		private uint _timerId;
		
		private InitLevelPoint _initLevelPoint;
		private IntroLevelCharacter _introLevelCharacter;
		private IntroCharactersScreen _introCharactersScreen;
		
		private BossIntroGame _introGame;
		
		/// <summary>
		/// Lets PlayIntro run the boss intro once; later calls go straight to the intro-characters
		/// screen.
		/// </summary>
		private bool _introWasPlayed = false;
		
	

		public IntroLevelBossInstruction()
		{

		}

		public IntroLevelBossInstruction(List<string> parameters) : base(parameters)
		{
			// int.Parse throws on a non-integer BossNumber; the value picks the prefab that Init
			// loads.
			_bossNum = int.Parse(this.parameters["BossNumber"].ToString()) ;
			// Invariant culture makes a value such as 1.5 parse the same under any system locale.
			_timeToWait = float.Parse(this.parameters["TimeToWait"].ToString(),
				System.Globalization.CultureInfo.InvariantCulture);

		}


		public override bool CheckInstruction()
		{
			return true;
		}

		public override bool ExecuteInstruction()
		{
			// The data is gathered now, before the delay, and handed to the HUD in InitGame.
			List<EntityData> tmpDataCharacters = new List<EntityData>();
			for (int i = 0, l = _gameplayController.GetCharacters.Count;
			     i < l; i++)
			{
				tmpDataCharacters.Add(_gameplayController.GetCharacters[i].GetData);
			}
			
			_gameplayController.SetGameCannotBePaused(true);
			EG_Core.GetInstance().StartTimer(0.1f,true,this,(cacheAction) =>
			{
				(cacheAction.Context as IntroLevelBossInstruction).InitGame(tmpDataCharacters);
			});
			return true;
		}
		
		public override void ExecuteStoredResults()
		{

			if (onCompleteInstruction != null)
			{
				onCompleteInstruction(this);
				onCompleteInstruction = null;
			}
		}
		
		public override void Destroy()
		{
			if (_introGame != null)
			{
				UnityEngine.Object.Destroy(_introGame);
			}
			_initLevelPoint = null;
			_introLevelCharacter = null;
			
			
			// The core may already be gone during teardown, so the timer is stopped only when it
			// still exists.
			if (EG_Core.GetInstance() != null)
			{
				EG_Core.GetInstance().StopTimerWithID(_timerId);
			}
			base.Destroy();
		}
		
		public override void OnRestart()
		{
			base.OnRestart();
			// Stops only the timer whose ID is in _timerId.
			EG_Core.GetInstance().StopTimerWithID(_timerId);
			
		}
		
		public override void Init()
		{
			
			if (EG_Core.GetInstance().CurrentScene is GameplayScene gameplayScene)
			{
				_gameplayController = gameplayScene.GameplayController;
			}
			else
			{
				_gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>();
			}
			_hudScreen = EG_Core.GetInstance().GetScreen<GameHudScreen>();
			_introCharactersScreen = EG_Core.GetInstance().GetScreen<IntroCharactersScreen>();
			
			_initLevelPoint = UnityEngine.Object.FindObjectOfType<InitLevelPoint>();
			_introLevelCharacter = UnityEngine.Object.FindObjectOfType<IntroLevelCharacter>();
			
			// The null check keeps a second Init from adding another intro; for BossNumber 2 the
			// prefab path is Components/IntroBoss2.
			if (_introGame == null)
			{
				string tmpprefab = "Components/IntroBoss" + _bossNum;
				GameObject tmpgT = NGUITools.AddChild(_hudScreen.transform.parent,
					(Resources.Load(tmpprefab) as GameObject));
				_introGame = tmpgT.GetComponent<BossIntroGame>();
				_introGame.LoadIntroMusic();
			}
			
			
		}




		// Private Methods

		private void InitGame(List<EntityData> tmpDataCharacters)
		{
			_gameplayController.EnablePauseGame();
			_gameplayController.GetEnemiesController.InitGame(_gameplayController.GetGameplayCamera.GetCameraReadOnly);
			string tmpweaponName = "";
			// Walks every stored weapon state and keeps the name of the last equipped one whose
			// weapon data is found; with none, the HUD gets an empty string.
			for (int i = 0; i < EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState.Count; i++)
			{
				if (EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState[i].WasEquipped)
				{
					BaseWeapon tmpww = EG_Singleton<DataDDBB>.GetInstance().
						GetWeaponData(EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState[i].Name);
					if (tmpww != null)
					{
						tmpweaponName = tmpww.WeaponName;
					}
				}
			}
			
			_hudScreen.Init(_gameplayController,tmpDataCharacters,tmpweaponName);
			_hudScreen.OpenScreen();
			
			// The camera follows the transform of every character, not only the first.
			List<Transform> tmptargetList = new List<Transform>();
			for (int i = 0, l = _gameplayController.GetCharacters.Count;
				 i < l; i++)
			{
				tmptargetList.Add(_gameplayController.GetCharacters[i].IGetTransform);
			}
			
			_gameplayController.GetGameplayCamera.SetTargets(tmptargetList);
			_gameplayController.GetGameplayCamera.SetInitialPosition();
			_gameplayController.GetGameplayCamera.SetPause(false);

			_hudScreen.HidePlayersUI();

			// Scheduled alongside the fade-out below; InitIntroCharacter needs GetCharacters to
			// hold at least one entry.
			_timerId = EG_Core.GetInstance().StartTimerId(0.1f, true, this, (cacheAction) =>
			{
				(cacheAction.Context as IntroLevelBossInstruction).InitIntroCharacter();
			});
			
			// InitGameDelayed runs when the loading screen's fade-out completes.
			EG_Core.GetInstance().FadeOutLoadingScreen(InitGameDelayed,0.3f,0.9f);

		}


		private void InitGameDelayed()
		{
			
			_gameplayController.InitCharacters();
			_initLevelPoint.ActivePoint();
			_introLevelCharacter.Init();
		}
		
		private void InitIntroCharacter()
		{
			_introLevelCharacter.InitCharacter(_gameplayController.GetCharacters[0], _initLevelPoint.GetPath,
				OnFinishedCharacterIntro);
		}
		
		private void OnFinishedCharacterIntro()
		{
			// The game stays paused from here until OnFinishedIntroCharactersScreen.
			EG_Core.GetInstance().GamePaused = true;
			_initLevelPoint.DisablePoint();
			_timerId = EG_Core.GetInstance().StartTimerId(0.3f,true,this,(cacheAction) =>
			{
				(cacheAction.Context as IntroLevelBossInstruction).PlayIntro();
			});
		}



		private void PlayIntro()
		{
			if (_introWasPlayed==false)
			{
				_introWasPlayed = true;
				_introGame.PlayIntro(OnIntroFinished,false);
				return;
			}
			StartIntroCharacterAfterDelay();
		}

		private void OnIntroFinished()
		{
			_introGame.DestroyIntroMusic();
			string stageText = EG_Core.GetInstance().GetString(Constants.NakedStrings.Stage);
			// For level 4, the message is the localized Stage text, a space and 4.
			stageText += " "+_gameplayController.GetCurrentLevelNumber;
			_hudScreen.ShowIntroMessage(stageText);
			
			// The delay is the screen's open delay plus TimeToWait; for example, 0.5 + 1.5 waits 2
			// s.
			_timerId = EG_Core.GetInstance().StartTimerId(_introCharactersScreen.GetDelayOpenScreen+_timeToWait,
				true,this,(cacheAction) =>
			{
				(cacheAction.Context as IntroLevelBossInstruction).StartIntroCharacterAfterDelay();
			});
			
			UnityEngine.Object.Destroy(_introGame);
		}

		private void StartIntroCharacterAfterDelay()
		{
			_hudScreen.ShowPlayersUI();
			
			
			// The localization key is LevelPhrase with the level number appended, so each level
			// looks up its own phrase.
			_introCharactersScreen.Init(OnFinishedIntroCharactersScreen,_gameplayController.GetCharacters[0],
				EG_Core.GetInstance().GetString(Constants.NakedStrings.LevelPhrase +
				                                _gameplayController.GetCurrentLevelNumber));
			_introCharactersScreen.OpenScreen();
		}

		private void OnFinishedIntroCharactersScreen()
		{
			EG_Core.GetInstance().GamePaused = false;
			// Replaces the waypoint movement used for the walk-in with character movement, adds
			// hit handling and puts the input-actions component first, then reports completion.
			_gameplayController.GetCharacters[0].RemoveComponent("MovementWaypointsComponent");
			_gameplayController.GetCharacters[0].AddNewComponent("MovementCharactersComponent");
			_gameplayController.GetCharacters[0].AddNewComponent("PlayerHitComponent");
			_gameplayController.GetCharacters[0].AddNewComponentFirst("EntityInputActionsComponent");
			ExecuteStoredResults();
		}
		
		
	}
}

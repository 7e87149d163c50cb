/*
 * Central time control. Static helpers give smoothed scaled delta time, time since the last
 * SceneChanged call, and scaled or unscaled frame-based waits. Start launches coroutines that tick
 * the in-game clock, add real play time for the speedrun clock, and act as a watchdog that ends
 * long time stops. pauseGame, TimeStop and SlowDown set timeScale to zero; unpauseGame and the
 * stop coroutines restore defaultTimeScale unless paused. TimeStop and SlowDown share
 * currentCoroutine, so a new call cancels the last.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class gameTime : PseudoSingleton<gameTime>
{
	public static float timeWhenSceneChanged;

	public static bool paused = false;

	public bool debugFPS;

	public float defaultTimeScale = 1f;

	public static bool duringTimeStop;

	public static float lastTimeStop;

	private Coroutine currentCoroutine;

	/// <summary>
	/// Scaled, so it is 0 while Time.timeScale is 0, and WaitForSeconds then never advances.
	/// </summary>
	public static float deltaTime => Time.smoothDeltaTime;

	public static float timeSinceSceneLoad => Time.time - timeWhenSceneChanged;

	public static void SceneChanged()
	{
		timeWhenSceneChanged = Time.time;
	}

	public void OnEnable()
	{
		defaultTimeScale = 1f;
	}

	private void Start()
	{
		if (debugFPS)
		{
			StartCoroutine("FPSDebug");
		}
		StartCoroutine("InGameTimeCounter");
		StartCoroutine("RealTimeCounter");
		StartCoroutine("UnlockTimeCounter");
	}

	private IEnumerator UnlockTimeCounter()
	{
		while (true)
		{
			// Unscaled waits keep this loop running during stops. If a stop began more than 2.5
			// real seconds ago and is still flagged, timeScale is forced to 1, checked about once
			// a second. pauseGame clears the flag, so a pause is left alone, but a SlowDown
			// lasting longer ends here.
			yield return IndependentWaitSeconds(1.0);
			if (!duringTimeStop)
			{
				continue;
			}
			if (!((Time.unscaledTime > lastTimeStop + 2.5f) ? true : false))
			{
				continue;
			}
			Time.timeScale = 1f;
			duringTimeStop = false;
		}
	}

	private IEnumerator InGameTimeCounter()
	{
		yield return WaitForSeconds(0.1f);
		while (true)
		{
			if (PseudoSingleton<InGameClock>.instance != null)
			{
				PseudoSingleton<InGameClock>.instance.UpdateClockPosition();
			}
			// One in-game second is added per interval: 1.25 scaled seconds normally, 0.6 on Hard,
			// and 0.3 if a cutscene was running. These waits stall while time is stopped.
			if (PlayerInfo.cutscene)
			{
				yield return WaitForSeconds(0.3f);
			}
			else if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
			{
				yield return WaitForSeconds(0.6f);
			}
			else
			{
				yield return WaitForSeconds(1.25);
			}
			while (PlayerInfo.cutscene)
			{
				if (PseudoSingleton<InGameClock>.instance != null)
				{
					PseudoSingleton<InGameClock>.instance.UpdateClockPosition();
				}
				yield return WaitForSeconds(1.0);
			}
			if (PseudoSingleton<LevelController>.instance != null)
			{
				if (!PlayerInfo.cutscene && Time.timeScale >= 1f)
				{
					if (CanAddInGameSeconds())
					{
						PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.AddInGameSeconds(1, false);
					}
					if (PseudoSingleton<InGameClock>.instance != null && PseudoSingleton<InGameClock>.instance.gameObject.activeInHierarchy)
					{
						PseudoSingleton<InGameClock>.instance.UpdateClock();
					}
				}
			}
			else if (PseudoSingleton<InGameTimer>.instance != null)
			{
				PseudoSingleton<InGameTimer>.instance.HideTimer();
			}
		}
	}

	public bool CanAddInGameSeconds()
	{
		if (PseudoSingleton<GymMinigame>.instance != null && PseudoSingleton<GymMinigame>.instance.duringMinigame)
		{
			return false;
		}
		// Indexes playerObjects 0 and 1, so PlayersManager must hold at least two; an inactive
		// player's fishing state is ignored.
		if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].gameObject.activeInHierarchy && PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.fishing)
		{
			return false;
		}
		if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].gameObject.activeInHierarchy && PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.fishing)
		{
			return false;
		}
		return true;
	}

	private IEnumerator RealTimeCounter()
	{
		while (true)
		{
			yield return null;
			if (PseudoSingleton<LevelController>.instance != null)
			{
				// During a cutscene, real time is counted only when a DarkMonsterCraterCutscene
				// exists, is in its death cutscene and has stopClock off. Time.deltaTime is
				// scaled, so paused frames add nothing.
				if (PlayerInfo.cutscene && (PseudoSingleton<DarkMonsterCraterCutscene>.instance == null || !PseudoSingleton<DarkMonsterCraterCutscene>.instance.deathCutscene || PseudoSingleton<DarkMonsterCraterCutscene>.instance.stopClock))
				{
					continue;
				}
				PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.AddRealTimeSeconds(Time.deltaTime);
				if (PseudoSingleton<InGameClock>.instance != null)
				{
					PseudoSingleton<InGameClock>.instance.UpdateSpeedrunClock();
				}
			}
			else if (PseudoSingleton<InGameClock>.instance != null && PseudoSingleton<InGameClock>.instance.speedrunClock.gameObject.activeInHierarchy)
			{
				PseudoSingleton<InGameClock>.instance.speedrunClock.gameObject.SetActive(value: false);
			}
		}
	}

	private IEnumerator FPSDebug()
	{
		int passedFrames = 0;
		float acumulatedFPS = 0f;
		float averageFPS = 0f;
		float lows = 0f;
		PseudoSingleton<GlobalGameManager>.instance.debugLabel.gameObject.SetActive(value: true);
		while (true)
		{
			float timePassed = Time.time;
			yield return null;
			timePassed = Time.time - timePassed;
			passedFrames++;
			// Per-frame FPS from the smoothed delta; the average is the mean of every sample since
			// the coroutine started.
			lows = 1f / deltaTime;
			acumulatedFPS += lows;
			averageFPS = acumulatedFPS / passedFrames;
			PseudoSingleton<GlobalGameManager>.instance.debugLabel.text = "";
			Text debugLabel = PseudoSingleton<GlobalGameManager>.instance.debugLabel;
			debugLabel.text = debugLabel.text + lows + " FPS \n";
			Text debugLabel2 = PseudoSingleton<GlobalGameManager>.instance.debugLabel;
			debugLabel2.text = debugLabel2.text + averageFPS + " AVG \n";
			Text debugLabel3 = PseudoSingleton<GlobalGameManager>.instance.debugLabel;
			debugLabel3.text = debugLabel3.text + timePassed + " time passed \n";
			Text debugLabel4 = PseudoSingleton<GlobalGameManager>.instance.debugLabel;
			debugLabel4.text = debugLabel4.text + Time.smoothDeltaTime + " delta Time \n";
			Text debugLabel5 = PseudoSingleton<GlobalGameManager>.instance.debugLabel;
			debugLabel5.text = debugLabel5.text + Time.timeScale + " time scale \n";
			Text debugLabel6 = PseudoSingleton<GlobalGameManager>.instance.debugLabel;
			debugLabel6.text = debugLabel6.text + Application.targetFrameRate + " target fps \n";
		}
	}

	public static IEnumerator WaitForSeconds(double time)
	{
		// Adds each frame's scaled delta until the total reaches time. At a steady 60 FPS a 1.25
		// wait takes about 75 frames, and a time of 0 or less returns at once.
		for (double timePassed = 0.0; timePassed < time; timePassed += deltaTime)
		{
			yield return null;
		}
	}

	public static IEnumerator IndependentWaitSeconds(double time)
	{
		for (double timePassed = 0.0; timePassed < time; timePassed += Time.unscaledDeltaTime)
		{
			yield return null;
		}
	}

	public static void pauseGame()
	{
		// Clearing duringTimeStop keeps the watchdog from resetting timeScale while paused.
		duringTimeStop = false;
		paused = true;
		Time.timeScale = 0f;
	}

	public static void unpauseGame()
	{
		instance.StartCoroutine(instance.UnpauseGameCoroutine());
	}

	public IEnumerator UnpauseGameCoroutine()
	{
		// Time restarts only after 0.075 unscaled seconds, and paused stays true until then.
		yield return IndependentWaitSeconds(0.075f);
		paused = false;
		Time.timeScale = instance.defaultTimeScale;
	}

	public void TimeStop(float duration)
	{
		// Stopping the running stop or slowdown leaves its timeScale in place for the new
		// coroutine to overwrite.
		if (currentCoroutine != null)
		{
			StopCoroutine(currentCoroutine);
		}
		currentCoroutine = StartCoroutine(TimeStopCoroutine(duration));
	}

	private IEnumerator TimeStopCoroutine(float duration)
	{
		duringTimeStop = true;
		lastTimeStop = Time.unscaledTime;
		Time.timeScale = 0f;
		yield return IndependentWaitSeconds(duration);
		// If a pause began meanwhile, timeScale stays 0 and unpauseGame restores it later.
		if (!paused)
		{
			Time.timeScale = instance.defaultTimeScale;
			duringTimeStop = false;
		}
	}

	public void SlowDown(float stopTimeDuration, float duration)
	{
		if (currentCoroutine != null)
		{
			StopCoroutine(currentCoroutine);
		}
		currentCoroutine = StartCoroutine(SlowDownCoroutine(stopTimeDuration, duration));
	}

	private IEnumerator SlowDownCoroutine(float stopTimeDuration, float duration)
	{
		duringTimeStop = true;
		lastTimeStop = Time.unscaledTime;
		Time.timeScale = 0f;
		yield return IndependentWaitSeconds(stopTimeDuration);
		if (!paused)
		{
			Time.timeScale = 0.3f;
		}
		yield return IndependentWaitSeconds(duration);
		if (!paused)
		{
			Time.timeScale = instance.defaultTimeScale;
		}
		// Both phases use unscaled waits: SlowDown(0.1, 0.5) holds 0 for 0.1 real seconds, then
		// 0.3 for 0.5. The flag is cleared even when paused.
		lastTimeStop = Time.unscaledTime;
		duringTimeStop = false;
	}
}

/*
 * Plays the game's music and sound effects from AudioSource fields assigned in the Unity
 * inspector, and reaches other code through a static instance. Music goes through playAudio, which
 * checks the game-sound setting. Effects go through playSFXAudio, which checks the effect-sound
 * setting. Both read AppSettings.Instance, so that must be ready before any sound plays. The start
 * sound hands off to the in-game music through a coroutine, and resumeMusic picks menu or game
 * music from the active scene.
 */
using UnityEngine;
using System.Collections;

public class AudioManager : MonoBehaviour {

	public AudioSource InGameBGAudio;
	public AudioSource cardDeployedAudio;
	public AudioSource cardDeployedHeavyAudio;
	public AudioSource gameStartAudio;
	public AudioSource gameWinAudio;
	public AudioSource gameLooseAudio;
	public AudioSource gameDrawAudio;
	public AudioSource laneBlockAudio;
	public AudioSource lastCardAudio;
	public AudioSource explosionAudio;
	public AudioSource speedSpellAudio;
	public AudioSource spellAddedAudio;
	public AudioSource cardSelectedAudio;
	public AudioSource cardSelectionErrorAudio;
	public AudioSource myCharacterDestroyedAudio;
	public AudioSource opponentCharacterDestroyedAudio;

	public AudioSource pointScoredAudio;

	public AudioSource chestOpenDialog;
	public AudioSource characterUpgrade;
	public AudioSource chestOpenEntraceAudio;
	public AudioSource chesOpenGemsAudio;
	public AudioSource chestOpenNormalCharAudio;
	public AudioSource chestOpenSpecialCharAudio;
	public AudioSource chestOpenSpellAudio;
	public AudioSource mainMenuMusic;


	/// <summary>
	/// Assigned in Start, so getInstance returns null until this component's Start has run. If
	/// several instances start, the last one wins.
	/// </summary>
	private static AudioManager Instance;

	private enum AudioCategory 
	{
		IN_GAME_MUSIC, CARD_DEPLOYED_NORMAL, CARD_DEPLOYED_HEAVY, GAME_START, GAME_WIN, LANE_BLOCK, LAST_CARD,EXPLOSION, SPEED_SPELL, SPELL_RECEIVED,DEFAULT
	}

	private int remaingCardSoundCount=9;

	public static AudioManager getInstance()
	{
		return Instance;
	}

	void Start () {
		Instance = this;
	}
		
	/// <summary>
	/// Music path: only plays when game sound is enabled. A source that is already playing is
	/// stopped first, so Play restarts it from the beginning.
	/// </summary>
	void playAudio (AudioSource source) 
	{	
		if (NordaVel.Helpers.AppSettings.Instance.IsGameSoundEnabled) 
		{
			if(source.isPlaying)
			{
				source.Stop();
			}
			source.Play ();
		}

	}

	void StopAudio (AudioSource source) 
	{	
		if (source.isPlaying) 
		{
			source.Stop ();
		}

	}

	/// <summary>
	/// Restarts the source the same way as playAudio but checks the separate effect-sound setting,
	/// so music and effects can be muted independently.
	/// </summary>
	void playSFXAudio (AudioSource source) 
	{	
		if (NordaVel.Helpers.AppSettings.Instance.IsGameEffectSoundsEnabled) 
		{
			if(source.isPlaying)
			{
				source.Stop();
			}
			source.Play ();
		}

	}

	public void vibratePhone()
	{
		if (NordaVel.Helpers.AppSettings.Instance.IsPlayerTurnVibrateEnabled) 
		{
			Handheld.Vibrate();
		}
	}

	private void playInGameBgMusic () 
	{	
		playAudio (InGameBGAudio);
	}

	public void playCardDeployedNormalAudio()
	{	
		// Lowers the background music to half volume, and nothing in this class raises it back.
		InGameBGAudio.volume= 0.5f;
		cardDeployedAudio.volume=0.5f;
		playSFXAudio (cardDeployedAudio);
	}

	public void playCardDeployedHeavyAudio()
	{	
		InGameBGAudio.volume=0.5f;
		cardDeployedHeavyAudio.volume=0.5f;
		playSFXAudio (cardDeployedHeavyAudio);
	}

	public void playChestOpenDialog()
	{	
		playSFXAudio (chestOpenDialog);
	}

	public void playCharacterUpgradeSound()
	{	
		playSFXAudio (characterUpgrade);
	}

	public void playMainMenuMusic()
	{	
		stopInGameMusic ();
		playAudio (mainMenuMusic);
	}

	public void stopMainMenuMusic ()
	{
		if (mainMenuMusic.isPlaying) 
		{
			StopAudio (mainMenuMusic);
		}

	}

	public void stopAllMusic()
	{	
		stopInGameMusic ();
		stopMainMenuMusic ();
	}

	public void resumeMusic()
	{
		// Build index 0 is treated as the main menu scene; every other scene resumes the in-game
		// music.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 0)
			playMainMenuMusic ();
		else
			playInGameBgMusic ();
	}

	public void stopInGameMusic ()
	{
		
		if (InGameBGAudio.isPlaying) 
		{
			StopAudio (InGameBGAudio);
		}

	}

	public void playGameStartAudio()
	{	
		stopMainMenuMusic ();
		playSFXAudio (gameStartAudio);
		// The coroutine waits the start clip's full length even when effect sounds are disabled
		// and the clip did not play, and only then starts the in-game music.
		StartCoroutine (playGameMusic (gameStartAudio.clip.length));
	}

	IEnumerator playGameMusic(float delay)
	{
		yield return new WaitForSeconds (delay);
		playInGameBgMusic ();

	}

	public void playLaneBlockAudio()
	{	
		playSFXAudio (laneBlockAudio);
	}

	/// <summary>
	/// The threshold starts at 9 and drops by 3 each time the sound plays. With counts 8, 8, 5, 2
	/// the sound plays at 8 (threshold becomes 6), skips the second 8, plays at 5 (threshold 3) and
	/// plays at 2 (threshold 0). After that no non-negative count passes, and nothing here resets
	/// the threshold.
	/// </summary>
	public void playLastCardAudio(int remaingCardCount_)
	{	
		if (remaingCardCount_ < remaingCardSoundCount) {
			remaingCardSoundCount=remaingCardSoundCount-3;
			playSFXAudio (lastCardAudio);
		}
	}

	public void playExplosionAudio()
	{	
		playSFXAudio (explosionAudio);
	}

	public void speedSpellPlayAudio(){
		speedSpellAudio.Stop ();
	}
	public void playSpellReceivedAudio()
	{	
		playSFXAudio (spellAddedAudio);
	}

	public void playWinAudio()
	{	
		playSFXAudio (gameWinAudio);
	}

	public void playLooseAudio()
	{	
		playSFXAudio (gameLooseAudio);
	}

	public void playDrawAudio()
	{	
		playSFXAudio (gameDrawAudio);
	}

	public void playMyCharacterDestroyed()
	{	
		playSFXAudio (myCharacterDestroyedAudio);
	}

	public void playOpponentCharacterDestroyed()
	{	
		playSFXAudio (opponentCharacterDestroyedAudio);
	}

	public void playCardSelected()
	{	
		playSFXAudio (cardSelectedAudio);
	}

	public void playCardSelectionError()
	{	
		playSFXAudio (cardSelectionErrorAudio);
	}

	public void playPointScored()
	{	
		playSFXAudio (pointScoredAudio);
	}

	public void playChesOpenAnimSound(int soundCode_)
	{	
		// Codes 1 to 5 pick a chest-opening stage sound; any other code falls back to the
		// normal-character sound.
		switch (soundCode_) {	
		case 1:playSFXAudio (chestOpenEntraceAudio);
			break;
		case 2:playSFXAudio (chesOpenGemsAudio);
			break;
		case 3:playSFXAudio (chestOpenNormalCharAudio);
			break;
		case 4:playSFXAudio (chestOpenSpecialCharAudio);
			break;
		case 5:playSFXAudio (chestOpenSpellAudio);
			break;
		default:playSFXAudio (chestOpenNormalCharAudio);
			break;
		}

	}
       
}

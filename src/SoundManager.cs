/*
 * Holds the scene's audio sources and plays each one on request. The day and night background
 * loops exclude each other: the other one is stopped before one plays. Setting the effects volume
 * saves it through Controller and then raises AdjustVolume so that subscribers can apply it.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

	public AudioSource battleStartSource;
	public AudioSource lowEnergySource;
	public AudioSource gameOverSource;
	public AudioSource levelUpSource;
	public AudioSource clanHelpSource;
	public AudioSource familySource;
	public AudioSource bossSource;
	public AudioSource gameWonSource;
	public AudioSource healthRechargeSource;
	public AudioSource bossAttackSource;
	public AudioSource allClanBossesDefeatSource;
	public AudioSource clanBossDefeatSource;
	public AudioSource dayBackgroundSource;
	public AudioSource nightBackgroundSource;

	public delegate void VolumeDelegate (float volume);
	public event VolumeDelegate AdjustVolume;

	public void PlayBattleStartSound () { battleStartSource.Play (); }
	public void PlayLowEnergySound () { lowEnergySource.Play (); }
	public void PlayGameOverSound () { gameOverSource.Play (); }
	public void PlayLevelUpSound () { levelUpSource.Play (); }
	public void PlayClanHelpSound () { clanHelpSource.Play (); }
	public void PlayFamilySound () { familySource.Play (); }
	public void PlayBossSound () { bossSource.Play (); }
	public void PlayGameWonSound () { gameWonSource.Play (); }
	public void PlayHealthRechargeSound () { healthRechargeSource.Play (); }
	public void PlayBossAttackSound () { bossAttackSource.Play (); }
	public void PlayAllClanBossesDefeatSound () { allClanBossesDefeatSource.Play (); }
	public void PlayClanBossDefeatSound () { clanBossDefeatSource.Play (); }

	public void PlayBackgroundSound (bool isDay) {
		AudioSource play = isDay ? dayBackgroundSource : nightBackgroundSource;
		AudioSource stop = isDay ? nightBackgroundSource : dayBackgroundSource;
		stop.Stop ();
		play.Play ();
	}

	public void SetSFXVolume (float volume) {
		Controller.SetSFXValue (volume);

		// The event is null when nothing has subscribed, so this check avoids a
		// NullReferenceException.
		if (AdjustVolume != null) {
			AdjustVolume (volume);
		}
	}
}

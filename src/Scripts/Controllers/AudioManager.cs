/*
 * Plays looping music and one-shot sound effects through two AudioSources added at startup. Both
 * volumes are read from, and written back to, the SettingsController's saved settings. Sound clips
 * are loaded from Resources by sound type name on first use and then cached.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : UnitySingleton<AudioManager> {
	
	private AudioSource musicSource;
	private AudioSource soundSource;
	private Dictionary<ESoundType, AudioClip> soundClips = new Dictionary<ESoundType, AudioClip>();
	
	public override void Awake() {
		base.Awake();
		// A duplicate instance stops here, so only the kept one adds audio sources and starts the
		// music.
		if (Instance != this) {
			return;
		}
		
		this.musicSource = gameObject.AddComponent<AudioSource>();
		this.musicSource.loop = true;
		this.musicSource.volume = GetMusicVolumeJSON();
		this.musicSource.clip = (AudioClip)Resources.Load("Sounds/Music", typeof(AudioClip));
		this.musicSource.Play();
		this.soundSource = gameObject.AddComponent<AudioSource>();
		this.soundSource.volume = GetSoundVolumeJSON();
	}
	
	#region Volumes
	
	public float GetMusicVolumeJSON() {
		return UnitySingleton<SettingsController>.Instance.Settings.musicVolume;
	}
	
	public float GetSoundVolumeJSON() {
		return UnitySingleton<SettingsController>.Instance.Settings.soundVolume;
	}
	
	/// <summary>
	/// Reads the live source rather than the settings; the two match once SetSoundVolume has run.
	/// </summary>
	public float GetSoundVolume() {
		return this.soundSource.volume;
	}
	
	/// <summary>
	/// Sets the live source, stores the value in the settings and saves them at once.
	/// </summary>
	public void SetMusicVolume(float volume) {
		this.musicSource.volume = volume;
		UnitySingleton<SettingsController>.Instance.Settings.musicVolume = volume;
		UnitySingleton<SettingsController>.Instance.SaveSettings();
	}
	
	public void SetSoundVolume(float volume) {
		this.soundSource.volume = volume;
		UnitySingleton<SettingsController>.Instance.Settings.soundVolume = volume;
		UnitySingleton<SettingsController>.Instance.SaveSettings();
	}
	
	#endregion
	
	#region Sounds
	
	public void PlaySound(ESoundType soundType) {
		if (!this.soundClips.ContainsKey(soundType)) {
			// The enum name makes the path, e.g. "Sounds/Explosion"; a clip that is not found is
			// cached as null and then skipped by the overload below.
			this.soundClips[soundType] = (AudioClip)Resources.Load("Sounds/" + soundType, typeof(AudioClip));
		}
		PlaySound(this.soundClips[soundType]);
	}
	
	public void PlaySound(AudioClip clip) {
		if (clip) {
			this.soundSource.PlayOneShot(clip);
		}
	}
	
	public enum ESoundType {
		NewEnemySpawn,
		MissileAlert,
		SpecialAlert,
		WeaponSelect,
		Explosion,
		ConsumableProduced,
		LootCollect,
		RadarDetected,
		RadarJammedDetected
	}
	
	#endregion
}

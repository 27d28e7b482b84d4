/*
 * Plays the game's music and sound effects, each through its own inspector-assigned AudioSource
 * picked by a SoundName value. Awake records every source's inspector volume as its full level,
 * puts the four themes in a music list and the rest in an effects list, then applies the volume
 * settings saved in PlayerPrefs. The volume setters and FadeInMusic all scale from those recorded
 * levels, so Awake must run before them. Themes start, resume or fade through coroutines, and a
 * fade-out leaves its source paused at volume zero until a later call restores the level.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SoundMgr : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// Each value maps to one source field in the switches below; a new value needs a field, Awake
    /// entries and switch cases, or PlayOneShot and Stop drop it through their default case.
    /// </summary>
    public enum SoundName
    {
        Armor,
        Bomb1,
        Bonus1,
        Buff1,
        Button,
        ButtonClear,
        ButtonMath,
        ButtonNumeral,
        CardLoot,
        CardPlay,
        CardTransfer,
        ClubTeaser,
        Death,
        DebriefScore,
        Debuff1,
        Deploy,
        DoorSlam,
        Fail,
        GenerateCard,
        Heal,
        JRPGText,
        LevelUp,
        MachineGun,
        Marching,
        OK,
        Shoot1,
        ThemeBattle,
        ThemeDefeat,
        ThemeMain,
        ThemeVictory,
        UnstablePhaser,
    }
    #endregion

    #region Fields
    private static SoundMgr _thisInstance = null;
    private static GameObject _thisGameObject = null;

    // inspector
    public AudioSource armorSource;
    public AudioSource bomb1Source;
    public AudioSource bonus1Source;
    public AudioSource buff1Source;
    public AudioSource buttonSource;
    public AudioSource buttonClearSource;
    public AudioSource buttonMathSource;
    public AudioSource buttonNumeralSource;
    public AudioSource cardLootSource;
    public AudioSource cardPlaySource;
    public AudioSource cardTransferSource;
    public AudioSource clubTeaserSource;
    public AudioSource deathSource;
    public AudioSource debriefScoreSource;
    public AudioSource debuff1Source;
    public AudioSource deploySource;
    public AudioSource doorSlamSource;
    public AudioSource failSource;
    public AudioSource generateCardSource;
    public AudioSource healSource;
    public AudioSource jrpgSource;
    public AudioSource levelUpSource;
    public AudioSource machineGunSource;
    public AudioSource marchingSource;
    public AudioSource okSource;
    public AudioSource shoot1Source;
    public AudioSource themeBattleSource;
    public AudioSource themeDefeatSource;
    public AudioSource themeMainSource;
    public AudioSource themeVictorySource;
    public AudioSource unstablePhaserSource;

    /// <summary>
    /// Gates only PlayOneShot; Stop and the volume setters ignore it. Awake loads it from
    /// PlayerPrefs, where 1 means on and any other stored number means off.
    /// </summary>
    public bool sfxEnabled = true;
    /// <summary>
    /// Gates RestartLoopedTheme, UnpauseLoopedTheme and FadeInTheme, but FadeOutTheme runs
    /// regardless; Awake doesn't load it, so it keeps its inspector or default value.
    /// </summary>
    public bool musicEnabled = true;

    /// <summary>
    /// Holds each source's inspector volume as captured in Awake; every volume change multiplies
    /// this value, so it stays the full-level reference even after fades.
    /// </summary>
    public Dictionary<AudioSource, float> maxVolumes = new Dictionary<AudioSource, float>();

    /// <summary>
    /// Together the two lists hold all 31 sources, four themes here and 27 effects in the other, so
    /// each source follows exactly one volume setting.
    /// </summary>
    List<AudioSource> _musicAudioSources = new List<AudioSource>();
    List<AudioSource> _soundFXAudioSources = new List<AudioSource>();

    #endregion

    #region Methods
    /// <summary>
    /// Every source must be assigned in the inspector: a null key makes the Dictionary indexer
    /// throw, and Awake stops before the lists and saved volumes are set.
    /// </summary>
    public void Awake()
    {

        // get sound settings
        sfxEnabled = PlayerPrefs.GetInt("sfx_enabled", 1) == 1;

        // log all maximum volumes
        maxVolumes[armorSource] = armorSource.volume;
        maxVolumes[bomb1Source] = bomb1Source.volume;
        maxVolumes[bonus1Source] = bonus1Source.volume;
        maxVolumes[buff1Source] = buff1Source.volume;
        maxVolumes[buttonSource] = buttonSource.volume;
        maxVolumes[buttonClearSource] = buttonClearSource.volume;
        maxVolumes[buttonMathSource] = buttonMathSource.volume;
        maxVolumes[buttonNumeralSource] = buttonNumeralSource.volume;
        maxVolumes[cardLootSource] = cardLootSource.volume;
        maxVolumes[cardPlaySource] = cardPlaySource.volume;
        maxVolumes[cardTransferSource] = cardTransferSource.volume;
        maxVolumes[clubTeaserSource] = clubTeaserSource.volume;
        maxVolumes[deathSource] = deathSource.volume;
        maxVolumes[debriefScoreSource] = debriefScoreSource.volume;
        maxVolumes[debuff1Source] = debuff1Source.volume;
        maxVolumes[deploySource] = deploySource.volume;
        maxVolumes[doorSlamSource] = doorSlamSource.volume;
        maxVolumes[failSource] = failSource.volume;
        maxVolumes[generateCardSource] = generateCardSource.volume;
        maxVolumes[healSource] = healSource.volume;
        maxVolumes[jrpgSource] = jrpgSource.volume;
        maxVolumes[levelUpSource] = levelUpSource.volume;
        maxVolumes[machineGunSource] = machineGunSource.volume;
        maxVolumes[marchingSource] = marchingSource.volume;
        maxVolumes[okSource] = okSource.volume;
        maxVolumes[shoot1Source] = shoot1Source.volume;
        maxVolumes[themeBattleSource] = themeBattleSource.volume;
        maxVolumes[themeDefeatSource] = themeDefeatSource.volume;
        maxVolumes[themeMainSource] = themeMainSource.volume;
        maxVolumes[themeVictorySource] = themeVictorySource.volume;
        maxVolumes[unstablePhaserSource] = unstablePhaserSource.volume;

        // log all music audio sources
        _musicAudioSources.Add(themeMainSource);
        _musicAudioSources.Add(themeBattleSource);
        _musicAudioSources.Add(themeVictorySource);
        _musicAudioSources.Add(themeDefeatSource);

        // log all sound effect audio sources
        _soundFXAudioSources.Add(armorSource);
        _soundFXAudioSources.Add(bomb1Source);
        _soundFXAudioSources.Add(bonus1Source);
        _soundFXAudioSources.Add(buff1Source);
        _soundFXAudioSources.Add(buttonSource);
        _soundFXAudioSources.Add(buttonClearSource);
        _soundFXAudioSources.Add(buttonMathSource);
        _soundFXAudioSources.Add(buttonNumeralSource);
        _soundFXAudioSources.Add(cardLootSource);
        _soundFXAudioSources.Add(cardPlaySource);
        _soundFXAudioSources.Add(cardTransferSource);
        _soundFXAudioSources.Add(clubTeaserSource);
        _soundFXAudioSources.Add(deathSource);
        _soundFXAudioSources.Add(debriefScoreSource);
        _soundFXAudioSources.Add(debuff1Source);
        _soundFXAudioSources.Add(deploySource);
        _soundFXAudioSources.Add(doorSlamSource);
        _soundFXAudioSources.Add(failSource);
        _soundFXAudioSources.Add(generateCardSource);
        _soundFXAudioSources.Add(healSource);
        _soundFXAudioSources.Add(jrpgSource);
        _soundFXAudioSources.Add(levelUpSource);
        _soundFXAudioSources.Add(machineGunSource);
        _soundFXAudioSources.Add(marchingSource);
        _soundFXAudioSources.Add(okSource);
        _soundFXAudioSources.Add(shoot1Source);
        _soundFXAudioSources.Add(unstablePhaserSource);

        // Set to saved volumes
        SetMusicVolume(PlayerPrefs.GetFloat("player1_music_volume", 1f));
        // Applied only after maxVolumes and both lists are filled, since the setters read them; a
        // missing key falls back to 1, which keeps each source at its inspector level.
        SetSoundFXVolume(PlayerPrefs.GetFloat("player1_fx_volume", 1f));
    }

    /// <summary>
    /// Play on a source that is already playing restarts its clip rather than layering a second
    /// copy.
    /// </summary>
    public void PlayOneShot(SoundName sourceName)
    {
        // Nothing plays while effects are off or Time.timeScale is above 1, so sped-up time stays
        // silent.
        if (sfxEnabled && Time.timeScale <= 1.0f)
        {
            switch (sourceName)
            {
                case SoundName.Armor: armorSource.Play(); break;
                case SoundName.Bomb1: bomb1Source.Play(); break;
                case SoundName.Bonus1: bonus1Source.Play(); break;
                case SoundName.Buff1: buff1Source.Play(); break;
                case SoundName.Button: buttonSource.Play(); break;
                case SoundName.ButtonClear: buttonClearSource.Play(); break;
                case SoundName.ButtonMath: buttonMathSource.Play(); break;
                case SoundName.ButtonNumeral: buttonNumeralSource.Play(); break;
                case SoundName.CardLoot: cardLootSource.Play(); break;
                case SoundName.CardPlay: cardPlaySource.Play(); break;
                case SoundName.CardTransfer: cardTransferSource.Play(); break;
                case SoundName.ClubTeaser: clubTeaserSource.Play(); break;
                case SoundName.Death: deathSource.Play(); break;
                case SoundName.DebriefScore: debriefScoreSource.Play(); break;
                case SoundName.Debuff1: debuff1Source.Play(); break;
                case SoundName.Deploy: deploySource.Play(); break;
                case SoundName.DoorSlam: doorSlamSource.Play(); break;
                case SoundName.Fail: failSource.Play(); break;
                case SoundName.GenerateCard: generateCardSource.Play(); break;
                case SoundName.Heal: healSource.Play(); break;
                case SoundName.JRPGText: jrpgSource.Play(); break;
                case SoundName.LevelUp: levelUpSource.Play(); break;
                case SoundName.MachineGun: machineGunSource.Play(); break;
                case SoundName.Marching: marchingSource.Play(); break;
                case SoundName.OK: okSource.Play(); break;
                case SoundName.Shoot1: shoot1Source.Play(); break;
                // ThemeBattle and ThemeMain have no case here and fall to default; the
                // looped-theme methods play those two.
                case SoundName.ThemeDefeat: themeDefeatSource.Play(); break;
                case SoundName.ThemeVictory: themeVictorySource.Play(); break;
                case SoundName.UnstablePhaser: unstablePhaserSource.Play(); break;
                default: break;
            }
        }
    }

    /// <summary>
    /// Reapplies the saved music level first because a fade-out leaves the source at volume zero;
    /// this happens even when music is off. Only ThemeBattle and ThemeMain are accepted, and any
    /// other value returns without playing.
    /// </summary>
    public void RestartLoopedTheme(SoundName themeName)
    {
        AudioSource themeSource;
        SetMusicVolume(PlayerPrefs.GetFloat("player1_music_volume", 1f));
        if (musicEnabled)
        {
            switch (themeName)
            {
                case SoundName.ThemeBattle: themeSource = themeBattleSource; break;
                case SoundName.ThemeMain: themeSource = themeMainSource; break;
                default:
                    return;
            }
            // Restart the music from the beginning
            themeSource.Stop();
            themeSource.Play();
        }
    }

    /// <summary>
    /// Same as RestartLoopedTheme without the Stop: the saved level is restored, then Play is
    /// called on the source as it stands.
    /// </summary>
    public void UnpauseLoopedTheme(SoundName themeName)
    {
        AudioSource themeSource;

        SetMusicVolume(PlayerPrefs.GetFloat("player1_music_volume", 1f));
        if (musicEnabled)
        {
            switch (themeName)
            {
                case SoundName.ThemeBattle: themeSource = themeBattleSource; break;
                case SoundName.ThemeMain: themeSource = themeMainSource; break;
                default:
                    return;
            }
            themeSource.Play();
        }
    }

    /// <summary>
    /// Only the two looped themes can fade in; the fade runs as a coroutine on this component, so
    /// the call returns at once and deactivating its GameObject ends the fade.
    /// </summary>
    public void FadeInTheme(SoundName themeName)
    {
        if (musicEnabled)
        {
            switch (themeName)
            {
                case SoundMgr.SoundName.ThemeBattle: StartCoroutine(FadeInMusic(themeBattleSource)); break;
                case SoundMgr.SoundName.ThemeMain: StartCoroutine(FadeInMusic(themeMainSource)); break;
                default: break;
            }
        }
    }

    /// <summary>
    /// Accepts all four themes and ignores musicEnabled; the coroutine pauses the source rather
    /// than stopping it.
    /// </summary>
    public void FadeOutTheme(SoundName themeName)
    {
        switch (themeName)
        {
            case SoundMgr.SoundName.ThemeBattle: StartCoroutine(FadeOutMusic(themeBattleSource)); break;
            case SoundMgr.SoundName.ThemeDefeat: StartCoroutine(FadeOutMusic(themeDefeatSource)); break;
            case SoundMgr.SoundName.ThemeMain: StartCoroutine(FadeOutMusic(themeMainSource)); break;
            case SoundMgr.SoundName.ThemeVictory: StartCoroutine(FadeOutMusic(themeVictorySource)); break;
            default: break;
        }
    }

    /// <summary>
    /// Covers every SoundName, themes included, stopping at once with no fade and no sfxEnabled
    /// check.
    /// </summary>
    public void Stop(SoundName soundName)
    {
        switch (soundName)
        {
            case SoundMgr.SoundName.Armor: armorSource.Stop(); break;
            case SoundMgr.SoundName.Bomb1: bomb1Source.Stop(); break;
            case SoundMgr.SoundName.Bonus1: bonus1Source.Stop(); break;
            case SoundMgr.SoundName.Buff1: buff1Source.Stop(); break;
            case SoundMgr.SoundName.Button: buttonSource.Stop(); break;
            case SoundMgr.SoundName.ButtonClear: buttonClearSource.Stop(); break;
            case SoundMgr.SoundName.ButtonMath: buttonMathSource.Stop(); break;
            case SoundMgr.SoundName.ButtonNumeral: buttonNumeralSource.Stop(); break;
            case SoundMgr.SoundName.CardLoot: cardLootSource.Stop(); break;
            case SoundMgr.SoundName.CardPlay: cardPlaySource.Stop(); break;
            case SoundMgr.SoundName.CardTransfer: cardTransferSource.Stop(); break;
            case SoundMgr.SoundName.ClubTeaser: clubTeaserSource.Stop(); break;
            case SoundMgr.SoundName.Death: deathSource.Stop(); break;
            case SoundMgr.SoundName.DebriefScore: debriefScoreSource.Stop(); break;
            case SoundMgr.SoundName.Debuff1: debuff1Source.Stop(); break;
            case SoundMgr.SoundName.Deploy: deploySource.Stop(); break;
            case SoundMgr.SoundName.DoorSlam: doorSlamSource.Stop(); break;
            case SoundMgr.SoundName.Fail: failSource.Stop(); break;
            case SoundMgr.SoundName.GenerateCard: generateCardSource.Stop(); break;
            case SoundMgr.SoundName.Heal: healSource.Stop(); break;
            case SoundMgr.SoundName.JRPGText: jrpgSource.Stop(); break;
            case SoundMgr.SoundName.LevelUp: levelUpSource.Stop(); break;
            case SoundMgr.SoundName.MachineGun: machineGunSource.Stop(); break;
            case SoundMgr.SoundName.Marching: marchingSource.Stop(); break;
            case SoundMgr.SoundName.OK: okSource.Stop(); break;
            case SoundMgr.SoundName.Shoot1: shoot1Source.Stop(); break;
            case SoundMgr.SoundName.ThemeBattle: themeBattleSource.Stop(); break;
            case SoundMgr.SoundName.ThemeDefeat: themeDefeatSource.Stop(); break;
            case SoundMgr.SoundName.ThemeMain: themeMainSource.Stop(); break;
            case SoundMgr.SoundName.ThemeVictory: themeVictorySource.Stop(); break;
            case SoundMgr.SoundName.UnstablePhaser: unstablePhaserSource.Stop(); break;
            default: break;
        }
    }

    /// <summary>
    /// Volumes are left as they are, so a theme faded to zero stays silent until a volume setter, a
    /// looped-theme call or FadeInMusic sets it again.
    /// </summary>
    public void StopAll()
    {
        armorSource.Stop();
        bomb1Source.Stop();
        bonus1Source.Stop();
        buff1Source.Stop();
        buttonSource.Stop();
        buttonClearSource.Stop();
        buttonMathSource.Stop();
        buttonNumeralSource.Stop();
        cardLootSource.Stop();
        cardPlaySource.Stop();
        cardTransferSource.Stop();
        clubTeaserSource.Stop();
        deathSource.Stop();
        debriefScoreSource.Stop();
        debuff1Source.Stop();
        deploySource.Stop();
        doorSlamSource.Stop();
        failSource.Stop();
        generateCardSource.Stop();
        healSource.Stop();
        jrpgSource.Stop();
        levelUpSource.Stop();
        machineGunSource.Stop();
        marchingSource.Stop();
        okSource.Stop();
        shoot1Source.Stop();
        themeBattleSource.Stop();
        themeDefeatSource.Stop();
        themeMainSource.Stop();
        themeVictorySource.Stop();
        unstablePhaserSource.Stop();
    }

    /// <summary>
    /// Starts playback first, then raises the volume from whatever level the source has; the target
    /// is the recorded inspector level times the saved music setting, e.g. 0.8 × 1 = 0.8.
    /// </summary>
    IEnumerator FadeInMusic(AudioSource audioSource)
    {
        audioSource.Play();
        float maxVolume = maxVolumes[audioSource] * PlayerPrefs.GetFloat("player1_music_volume", 1f);
        // The loop only lifts the volume until it reaches a tenth of the level, then jumps to the
        // authored level scaled by the saved music setting.
        while(audioSource.volume < maxVolume * 0.1f)
        {
            // Each frame closes deltaTime × 2 of the remaining gap; at 60 fps that is about 3.3%,
            // so from 0 toward 0.8 the volume runs 0.027, 0.052, 0.077, 0.101 and the loop ends
            // after the fourth frame. A source already at a tenth of the target, or a target of 0,
            // skips the loop.
            audioSource.volume = Mathf.Lerp(audioSource.volume, maxVolume, Time.deltaTime * 2.0f);
            yield return null;
        }
        // Snaps to the full target, which also lowers a source that started above it.
        audioSource.volume = maxVolume;
    }

    IEnumerator FadeOutMusic(AudioSource audioSource)
    {
        // A source that isn't playing is left untouched, volume included.
        if(audioSource.isPlaying)
        {
            while(audioSource.volume > 0.1f)
            {
                // The cutoff is an absolute 0.1, not a fraction of the start level; at 60 fps each
                // frame keeps about 96.7% of the volume, so from 1.0 it takes about 68 frames,
                // roughly 1.1 s, and a source already at or below 0.1 is silenced at once.
                audioSource.volume = Mathf.Lerp(audioSource.volume, 0, Time.deltaTime * 2.0f);
                yield return null;
            }
            audioSource.volume = 0;
            // Leaving the source paused at zero is why the looped-theme methods reapply the saved
            // level before playing again.
            audioSource.Pause();
        }
    }

    // Scale all music volumes
    public void SetMusicVolume(float newVolume)
    {
        // The argument multiplies each recorded level, e.g. 0.5 on a theme authored at 0.6 gives
        // 0.3; before Awake fills the list this loop does nothing.
        foreach(AudioSource audioSource in _musicAudioSources)
        {
            float maxVolume = maxVolumes[audioSource];
            audioSource.volume = maxVolume * newVolume;
        }
    }

    // Scale all sound FX volumes
    public void SetSoundFXVolume(float newVolume)
    {
        // Same scaling for the 27 effect sources, whether or not effects are enabled.
        foreach(AudioSource audioSource in _soundFXAudioSources)
        {
            float maxVolume = maxVolumes[audioSource];
            audioSource.volume = maxVolume * newVolume;
        }
    }

    /// <summary>
    /// Plays the machine-gun effect, then a second burst one second later unless turbo mode is on;
    /// both go through The.One.soundMgr, so PlayOneShot's gating applies to each.
    /// </summary>
    public IEnumerator StrafingRun()
    {
        The.One.soundMgr.PlayOneShot(SoundName.MachineGun);
        if(!The.One.persistenceMgr.isTurboMode)
        {
            yield return new WaitForSeconds(1f);
            The.One.soundMgr.PlayOneShot(SoundName.MachineGun);
        }
    }

    #endregion
}

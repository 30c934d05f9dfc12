/*
 * Plays one-shot sounds, a single main music track and cross-faded background tracks through pools
 * of AudioSource components, kept per clip key on one holder object. LoadRegistries must run
 * before any playback, because it creates the holder that every new source is attached to and adds
 * one muted source for each listed path whose clip loads. Each play request builds a key such as
 * "Audio/Sounds/ui/click" from a settings folder and a path, and GetFreeSource takes a free pooled
 * source or adds one. ConfigureAndPlay then applies the mixer group, priority, mute and volume
 * from AudioSettings. For sounds, SoundRegistry can first swap the requested path for a weighted
 * random variant.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using App.Collections;
using EditorFactories;
using Events;
using ni.game.based;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using UnityEngine.Audio;
using TweenManager = EditorFactories.TweenManager;

namespace AppGlobals
{
	public class AudioManager
	{
        /// <summary>
        /// Pool of sources for each full clip key (folder + '/' + path). A key maps to an empty
        /// list when its clip could not be loaded. IsSourceForClip tests membership here, which is
        /// the only link from a playing source back to its clip.
        /// </summary>
        HashMap<Str, List<AudioSource>> sourcesByClip = new HashMap<Str, List<AudioSource>>();
        /// <summary>
        /// Fade tween for each background source. UpdateMusicFades creates it once, and
        /// CrossfadeMusic drops it when the source is found null or free.
        /// </summary>
        HashMap<AudioSource, IDisposableHandle> tweensBySource = new HashMap<AudioSource, IDisposableHandle>();
        private AudioSettings settings;

        /// <summary>
        /// Sources started by TryPlaySound. Finished ones are pruned lazily at the start of the
        /// next TryPlaySound call.
        /// </summary>
        List<AudioSource> sounds = new List<AudioSource>();
        /// <summary>
        /// Sources started by CrossfadeMusic. They play on the sound mixer group and take the sound
        /// volume, not the music volume.
        /// </summary>
        List<AudioSource> backgroundSources = new List<AudioSource>();
        /// <summary>
        /// Source of the last successful PlayMusic call. StopMusic stops it but leaves the
        /// reference set, so the progress and time queries still read it.
        /// </summary>
        private AudioSource musicSource;
        private string currentMusicName;
        private string currentMusicPath;
        /// <summary>
        /// Game object that owns every pooled AudioSource; it is assigned only in LoadRegistries.
        /// </summary>
        private BaseObject audioHolder;

        SoundRegistry registry = new SoundRegistry();

        public AudioManager()
		{
		    // settings has no initializer, so the AudioSettings instance is always created here
		    // and then filled from PlayerPrefs.
		    if (this.settings == null)
		    {
                this.settings = ScriptableObject.CreateInstance<AudioSettings>();

            }

		    this.settings.LoadSettings();

            // Pause events drive AudioListener.pause, which pauses every source whose
            // ignoreListenerPause is false.
            Globals.Events.registerListener<PauseChangedEvent>(this.OnPauseChanged, false);

            this.registry.Load();
		}

        public string GetCurrentMusicName()
        {
            return this.currentMusicName;
        }

        public string GetCurrentMusicPath()
        {
            return this.currentMusicPath;
        }
        

        public float GetMusicProgress()
        {
            if (this.musicSource != null)
            {
                // Fraction of the clip already played: 30 s into a 120 s clip gives 0.25.
                return this.musicSource.time / this.musicSource.clip.length;
            }
            return 0f;
        }

        public float GetMusicTime()
        {
            if (this.musicSource != null)
            {
                return this.musicSource.time;
            }
            return 0f;
        }

        public void SetMusicProgress(float progress)
        {
            if (this.musicSource != null)
            {
                // Inverse of GetMusicProgress: 0.25 on a 120 s clip seeks to 30 s.
                this.musicSource.time = this.musicSource.clip.length * progress;
            }
        }

        void OnPauseChanged(PauseChangedEvent e)
        {
            this.SetAudioListenerPaused(e.Paused);
        }

        /// <summary>
        /// Passes muteByDefault true, so ConfigureAndPlay clears ignoreListenerPause and the sound
        /// pauses with the listener. QueueSound defaults to false and keeps playing through a
        /// pause.
        /// </summary>
        public AudioSource PlaySound(string path, bool loop = false, int limit = 8)
        {
            return this.TryPlaySound(path, loop, limit, true);
        }

        public void QueueSound(string path, bool loop = false, int limit = 8, bool muteByDefault = false)
        {
            this.TryPlaySound(path, loop, limit, muteByDefault);
        }

        static readonly Str registryPath = Str.create("Config/do_not_commit_me_audioRegistry");

        /// <summary>
        /// Returns null when the path is empty, when more than 16 tracked sounds are active, when
        /// the per-clip limit is exceeded or when no source can be created. A limit of -1 disables
        /// the per-clip check.
        /// </summary>
        public AudioSource TryPlaySound(string path, bool loop = false, int limit = 8, bool muteByDefault = false)
        {
            int index;
            // A registry hit replaces the path with one of the entry's variants. On a miss, index
            // stays -1 and the path is used unchanged.
            SoundEntry entry = this.registry.PickEntry(Str.create(path), out index);
            if (entry != null)
            {
                path = entry.values[index].String;
            }


            // Walks backwards so RemoveAt does not shift entries not yet visited. Finished sources
            // are muted and stopped before they leave the list.
            for (int i = this.sounds.Count - 1; i >= 0; i--)
            {
                if (this.IsSourceFree(this.sounds[i]))
                {
                    this.StopSource(this.sounds[i]);
                    this.sounds.RemoveAt(i);
                }
            }
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (this.sounds.Count > 16)
            {
                return null;
            }
            int num = 0;
            // The key format is shared with BuildRegistry: soundFolder "Audio/Sounds" and path
            // "ui/click" give "Audio/Sounds/ui/click".
            Str str = Str.create(this.settings.soundFolder + '/' + path);
            for (int j = 0; j < this.sounds.Count; j++)
            {
                AudioSource audioSource = this.sounds[j];
                if (audioSource != null && this.IsSourceForClip(audioSource, str))
                {
                    num++;
                }
            }
            // With limit 8, the request fails only once nine or more sources for this clip are
            // already in the list.
            if (num > limit && limit != -1)
            {
                return null;
            }
            AudioSource audioSource2 = this.GetFreeSource(str);
            if (audioSource2 == null)
            {
                return null;
            }
            // isSoundMixer true routes the source through the sound mixer group, with the sound
            // volume and sound mute setting.
            this.ConfigureAndPlay(loop, muteByDefault, audioSource2, true);
            this.sounds.Add(audioSource2);
            return audioSource2;
        }

        /// <summary>
        /// Stops every tracked sound for this clip. The path is not passed through the registry, so
        /// it must be the variant path that was actually played.
        /// </summary>
        public void StopSound(string path)
        {
            Str str = Str.create(this.settings.soundFolder + '/' + path);
            for (int i = this.sounds.Count - 1; i >= 0; i--)
            {
                if (this.sounds[i] != null && this.IsSourceForClip(this.sounds[i], str))
                {
                    this.StopSource(this.sounds[i]);
                    this.sounds.RemoveAt(i);
                }
            }
        }

        public void RemoveSource(AudioSource source)
        {
            if (source != null)
            {
                this.StopSource(source);
                this.sounds.Remove(source);
            }
        }

        /// <summary>
        /// Clears sounds only; music and background sources keep running.
        /// </summary>
        public void StopAllSounds()
        {
            for (int i = 0; i < this.sounds.Count; i++)
            {
                this.StopSource(this.sounds[i]);
            }
            this.sounds.Clear();
        }

        /// <summary>
        /// true pauses every source except those with ignoreListenerPause set.
        /// </summary>
        public void SetAudioListenerPaused(bool ignore)
        {
            AudioListener.pause = ignore;
        }

        public void RemoveSoundLater(AudioSource source, float delaySeconds = 0f)
        {
            // The delay is converted to milliseconds for the ticker: 1.5 s becomes 1500.
            Globals.PrimaryTicker.CreateJob((int)(delaySeconds * 1000f), delegate()
            {
                this.RemoveSource(source);
            }, "removeSound", false);
        }

        public void PlayMusic(string path, bool loop = false)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            // Requesting the track already set as current does nothing. StopMusic clears the name,
            // so after a stop the same track starts again.
            if (this.currentMusicName == path)
            {
                return;
            }
            // The previous track is cut without a fade before the new one is started, even when
            // music is disabled in GameSettings.
            this.StopMusic(true);
            if (GameSettings.PlayMusic())
            {
                Str str = Str.create(this.settings.musicFolder + '/' + path);
                AudioSource audioSource = this.GetFreeSource(str);
                if (audioSource == null)
                {
                    return;
                }
                // isSoundMixer false selects the music mixer group and the music volume and mute
                // settings.
                this.ConfigureAndPlay(loop, false, audioSource, false);
                this.musicSource = audioSource;
                this.currentMusicName = path;
                // Stores the folder, not the full key, so GetCurrentMusicPath returns a value such
                // as "Audio/Music".
                this.currentMusicPath = this.settings.musicFolder;
            }
        }

        public void CrossfadeMusic(string path, bool loop = true)
        {
            if (this.backgroundSources.Count > 0)
            {
                // Drops null or finished background sources together with their cached fade tween,
                // so a later fade for a reused source starts fresh.
                for (int i = this.backgroundSources.Count - 1; i >= 0; i--)
                {
                    if (this.backgroundSources[i] == null || this.IsSourceFree(this.backgroundSources[i]))
                    {
                        IDisposableHandle tween = this.tweensBySource.GetValue(this.backgroundSources[i]);
                        if (tween != null)
                        {
                            TweenManager.RemoveTween(tween);
                            this.tweensBySource.Remove(this.backgroundSources[i]);
                        }
                        this.backgroundSources.RemoveAt(i);
                    }
                }
            }
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            Str str = Str.create(this.settings.musicFolder + '/' + path);
            // A track whose clip is already among the background sources is not started twice.
            for (int j = 0; j < this.backgroundSources.Count; j++)
            {
                AudioSource audioSource = this.backgroundSources[j];
                if (audioSource != null && this.IsSourceForClip(audioSource, str))
                {
                    return;
                }
            }
            if (GameSettings.PlayMusic())
            {
                AudioSource audioSource2 = this.GetFreeSource(str);
                if (audioSource2 == null)
                {
                    return;
                }
                // Background tracks use the sound mixer group and sound volume, unlike PlayMusic.
                this.ConfigureAndPlay(loop, false, audioSource2, true);
                this.backgroundSources.Add(audioSource2);
            }
        }

        /// <summary>
        /// Fades every current background source, including one just started, from the sound volume
        /// to 0 over 0.5 s. Each source is stopped when its tween completes.
        /// </summary>
        public void UpdateMusicFades()
        {
            for (int i = 0; i < this.backgroundSources.Count; i++)
            {
                AudioSource source = this.backgroundSources[i];
                IDisposableHandle tween = this.tweensBySource.GetValue(source);
                // The tween is built once per source and cached in tweensBySource; later calls
                // replay the cached one.
                if (tween == null)
                {
                    float tweenTime = 0.5f;
                    float numFrom = this.GetSoundVolume();
                    float numTo = 0f;
                    // The linear easing combiner is created lazily and shared by all sound fades
                    // through the static field.
                    if (soundFadeEasing == null)
                    {
                        soundFadeEasing = new FloatCombiner(EasingFunctions.Linear);
                    }
                    tween = new FloatTween(tweenTime, numFrom, numTo, soundFadeEasing, delegate(object value)
                    {
                        if (source != null)
                        {
                            source.volume = (float)value;
                        }
                    }, 
                    false);
                    tween.SetCompletedCallback(new ClearAction(delegate()
                    {
                        // Stops the source but leaves it in backgroundSources. The next
                        // CrossfadeMusic call removes it once it counts as free.
                        this.StopSource(source);
                    }));
                    this.tweensBySource.Put(source, tween);
                }
                tween.Play(true);
                TweenManager.AddTween(tween);
            }
        }

        /// <summary>
        /// Acts on backgroundSources only; sounds and the music source are untouched.
        /// </summary>
        public void PauseSounds()
        {
            for (int i = 0; i < this.backgroundSources.Count; i++)
            {
                AudioSource audioSource = this.backgroundSources[i];
                audioSource.Pause();
            }
        }

        public void PauseMusic()
        {
            if (this.musicSource != null)
            {
                this.musicSource.Pause();
            }
        }

        public void ResumeSounds()
        {
            for (int i = 0; i < this.backgroundSources.Count; i++)
            {
                AudioSource audioSource = this.backgroundSources[i];
                audioSource.UnPause();
            }
        }

        public void ResumeMusic()
        {
            if (this.musicSource != null)
            {
                this.musicSource.UnPause();
            }
        }

        /// <summary>
        /// Sets the mute flags directly without changing AudioSettings, so the next
        /// ConfigureAndPlay on a source restores the stored mute setting.
        /// </summary>
        public void SetAllMuted(bool state)
        {
            if (this.musicSource != null)
            {
                this.musicSource.mute = state;
            }
            foreach (AudioSource current in this.backgroundSources)
            {
                if (current != null)
                {
                    current.mute = state;
                }
            }
            foreach (AudioSource current2 in this.sounds)
            {
                if (current2 != null)
                {
                    current2.mute = state;
                }
            }
        }
 
        /// <summary>
        /// The name is cleared even when no source exists. By default the track fades out over 0.5
        /// s from the music volume; immediate stops it at once.
        /// </summary>
        public void StopMusic(bool immediate = false)
        {
            this.currentMusicName = string.Empty;
            if (this.musicSource != null)
            {
                if (immediate)
                {
                    this.StopSource(this.musicSource);
                }
                else
                {
                    AudioSource source = this.musicSource;
                    IDisposableHandle tween = new FloatTween(0.5f, this.GetMusicVolume(), 0f, 
                        musicFadeEasing ?? (musicFadeEasing = new FloatCombiner(EasingFunctions.Linear)),
                        delegate(object value)
                        {
                            if (source != null)
                            {
                                source.volume = (float)value;
                            }
                        },
                        false);

                    tween.SetCompletedCallback(new ClearAction(
                        delegate()
                        {
                            this.StopSource(source);
                            tween = null;
                        }));
                    TweenManager.AddTween(tween);
                }
            }
        }

        public bool IsMusicPlaying()
        {
            return this.musicSource != null && this.musicSource.isPlaying;
        }

        public float GetSoundVolume()
        {
            return this.settings.GetSoundVolume();
        }

        public void SetSoundVolume(float vol)
        {
            // Clamped to 0..1 and saved to PlayerPrefs, then applied to background sources only.
            // Sounds pick up the new volume when they are next configured.
            vol = Mathf.Clamp(vol, 0f, 1f);
            this.settings.SetSoundVolume(vol);
            foreach (AudioSource current in this.backgroundSources)
            {
                if (current != null)
                {
                    current.volume = vol;
                }
            }
        }

        public float GetMusicVolume()
        {
            return this.settings.GetMusicVolume();
        }

        public void SetMusicVolume(float vol)
        {
            // Clamped to 0..1 and saved, then applied to the current music source.
            vol = Mathf.Clamp(vol, 0f, 1f);
            this.settings.SetMusicVolume(vol);
            if (this.musicSource != null)
            {
                this.musicSource.volume = vol;
            }
        }

        bool IsSourceFree(AudioSource source)
        {
            // A source paused by AudioListener.pause reports that it is not playing. It is still
            // not free unless it ignores listener pause, so paused sounds are not reused. A clip
            // that is still loading also keeps its source busy.
            return !source.isPlaying && source.clip.loadState != AudioDataLoadState.Loading && (source.ignoreListenerPause || !AudioListener.pause);
        }

        private bool IsSourceForClip(AudioSource source, Str clipStr)
        {
            List<AudioSource> list = this.sourcesByClip.GetValue(clipStr);
            return list != null && list.Contains(source);
        }


        public string GetMusicPathPrefix()
        {
            return this.settings.musicFolder;
        }

        /// <summary>
        /// Creates the holder object, then adds one muted source for each path in the registry
        /// file. Without the file the pools start empty, and sources are added on demand.
        /// </summary>
        public void LoadRegistries()
        {
            this.audioHolder = BaseObject.createObject<BaseObject>(null, true);
            this.audioHolder.name = "AudioHolder";
            Globals.RegisterObject(this.audioHolder);
            JsonSerializer jsonSerializer = JsonSerializer.createFromTextFile(registryPath, false);
            if (jsonSerializer != null)
            {
                JsonSerializer.Array array = jsonSerializer.getArray("soundPaths");
                for (int i = 0; i < array.size(); i++)
                {
                    Str str = array.getItem(i).getStr("path");
                    // Stored paths already include the folder, as in "Audio/Sounds/ui/click", so
                    // they match the keys built at play time.
                    AddSourceForClip(str);
                }
                JsonSerializer.Array array2 = jsonSerializer.getArray("musicPaths");
                for (int j = 0; j < array2.size(); j++)
                {
                    Str str2 = array2.getItem(j).getStr("path");
                    AddSourceForClip(str2);
                }
            }
        }

        void ConfigureAndPlay(bool loop, bool muteByDefault, AudioSource source, bool isSoundMixer)
        {
            source.loop = loop;
            source.playOnAwake = false;
            // Sources that are not muteByDefault ignore listener pause and keep playing while the
            // game is paused.
            source.ignoreListenerPause = !muteByDefault;
            if (isSoundMixer)
            {
                source.outputAudioMixerGroup = this.settings.soundMixerGroup;
                // Sound sources get the middle priority 128. Music gets 0 below, which is Unity's
                // highest priority.
                source.priority = 128;
                source.mute = this.settings.IsSoundMuted();
                source.volume = this.settings.GetSoundVolume();
                source.Play();
                return;
            }
            source.outputAudioMixerGroup = this.settings.musicMixerGroup;
            source.priority = 0;
            source.mute = this.settings.IsMusicMuted();
            source.volume = this.settings.GetMusicVolume();
            source.Play();
        }

        void StopSource(AudioSource source)
        {
            // The mute flag stays set after stopping; ConfigureAndPlay sets it again from settings
            // when the source is reused.
            source.mute = true;
            source.Stop();
        }
        
        bool AddSourceForClip(Str clipStr)
        {
            // An empty list is registered even if the clip fails to load, so GetFreeSource retries
            // the asset lookup on each request for that key.
            if (this.sourcesByClip.GetValue(clipStr) == null)
            {
                List<AudioSource> list = new List<AudioSource>();
                this.sourcesByClip.Put(clipStr, list);
            }
            CachedAsset<AudioClip> asset = Globals.Scene.TryGetAsset<AudioClip>(clipStr);
            if (asset == null || asset.Asset() == null)
            {
                return false;
            }
            // New sources start muted and stopped; ConfigureAndPlay unmutes them according to
            // settings.
            AudioSource audioSource = this.audioHolder.AddComponent<AudioSource>();
            audioSource.priority = 128;
            audioSource.mute = true;
            audioSource.clip = asset.Asset();
            audioSource.Stop();
            this.sourcesByClip.GetValue(clipStr).Add(audioSource);
            return true;
        }


        AudioSource GetFreeSource(Str clipStr)
        {
            // Reuses the first free source for the clip, otherwise grows the pool by one. Nothing
            // here removes sources from a pool.
            List<AudioSource> list = this.sourcesByClip.GetValue(clipStr);
            if (list == null || list.Count == 0)
            {
                if (!this.AddSourceForClip(clipStr))
                {
                    return null;
                }
                // The list was empty, so the new source is at index 0.
                return this.sourcesByClip.GetValue(clipStr)[0];
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (this.IsSourceFree(list[i]))
                    {
                        AudioSource audioSource = list[i];
                        audioSource.priority = 128;
                        audioSource.mute = true;
                        audioSource.Stop();
                        return audioSource;
                    }
                }
                if (!this.AddSourceForClip(clipStr))
                {
                    return null;
                }
                // AddSourceForClip appended to this same list instance, so Last is the new source.
                return list.Last<AudioSource>();
            }
        }

        /// <summary>
        /// Scans the Sounds and Music folders recursively for wav, mp3 and ogg files and writes
        /// their keys as JSON to a text file under Config.
        /// </summary>
        public static void BuildRegistry()
        {
            JsonSerializer jsonSerializer = new JsonSerializer();
            string fileName = "Assets/Resources/Common/Config/do_not_commit_me_audioRegistry.txt";
            JsonSerializer.Array soundArray = jsonSerializer.addArray("soundPaths", null);
            string text = "Assets/Resources/Common/Audio/Sounds/";
            if (Directory.Exists(text))
            {
                AddFiles(soundArray, text, "*.wav");
                AddFiles(soundArray, text, "*.mp3");
                AddFiles(soundArray, text, "*.ogg");
            }
            JsonSerializer.Array musicArray = jsonSerializer.addArray("musicPaths", null);
            string text2 = "Assets/Resources/Common/Audio/Music/";
            if (Directory.Exists(text2))
            {
                AddFiles(musicArray, text2, "*.wav");
                AddFiles(musicArray, text2, "*.mp3");
                AddFiles(musicArray, text2, "*.ogg");
            }
            TextFileWriter writer = new TextFileWriter(fileName);
            writer.write(jsonSerializer.serialize());
        }

        static void AddFiles(JsonSerializer.Array array, string folder, string pattern)
        {
            string[] files = Directory.GetFiles(folder, pattern, SearchOption.AllDirectories);
            foreach (string text in files)
            {
                JsonSerializer jsonSerializer = array.addItem();
                // Backslashes are normalised first so Windows paths match the prefix. For example,
                // "Assets/Resources/Common/Audio/Sounds/ui/click.wav" has the directory
                // "Assets/Resources/Common/Audio/Sounds/ui" and yields "Audio/Sounds/ui/click".
                string text2 = Path.GetDirectoryName(text).Replace("\\", "/");
                text2 = text2.Replace("Assets/Resources/Common/", string.Empty) + "/" + Path.GetFileNameWithoutExtension(text);
                jsonSerializer.add("path", text2);
            }
        }

        /// <summary>
        /// Lazily built linear easings, shared by all background fades and all music fades
        /// respectively.
        /// </summary>
        private static FloatCombiner soundFadeEasing;
        private static FloatCombiner musicFadeEasing;
	}

    /// <summary>
    /// Holds the mixer groups and folder prefixes, plus volume and mute values that SaveSettings
    /// and LoadSettings keep in PlayerPrefs.
    /// </summary>
    public class AudioSettings : ScriptableObject
    {
        public AudioMixerGroup musicMixerGroup;
        public AudioMixerGroup soundMixerGroup;
        /// <summary>
        /// Prefixes for clip keys; they must match the folder part that BuildRegistry writes, such
        /// as "Audio/Music".
        /// </summary>
        public string musicFolder = "Audio/Music";
        public string soundFolder = "Audio/Sounds";
        public bool isEnabled = true;
        public float fadeDuration = 2f;
        [Range(0f, 1f)]
        private float musicVolume = 1f;
        [Range(0f, 1f)]
        private float soundVolume = 1f;
        private bool musicMuted;
        private bool soundMuted;

        /// <summary>
        /// Every setter writes all four values, not just the one it changed.
        /// </summary>
        public void SaveSettings()
        {
            PlayerPrefs.SetFloat("AudioManagerSettings_volumeMusic", this.musicVolume);
            PlayerPrefs.SetFloat("AudioManagerSettings_volumeSound", this.soundVolume);
            PlayerPrefs.SetInt("AudioManagerSettings__mutedMusic", this.musicMuted ? 1 : 0);
            PlayerPrefs.SetInt("AudioManagerSettings__mutedSound", this.soundMuted ? 1 : 0);
        }

        public void LoadSettings()
        {
            // Missing keys fall back to half volume and unmuted.
            this.musicVolume = PlayerPrefs.GetFloat("AudioManagerSettings_volumeMusic", 0.5f);
            this.soundVolume = PlayerPrefs.GetFloat("AudioManagerSettings_volumeSound", 0.5f);
            this.musicMuted = (PlayerPrefs.GetInt("AudioManagerSettings__mutedMusic", 0) == 1);
            this.soundMuted = (PlayerPrefs.GetInt("AudioManagerSettings__mutedSound", 0) == 1);
        }

        public void SetMusicVolume(float vol)
        {
            this.musicVolume = vol;
            this.SaveSettings();
        }

        public float GetMusicVolume()
        {
            return this.musicVolume;
        }

        public void SetSoundVolume(float vol)
        {
            this.soundVolume = vol;
            this.SaveSettings();
        }

        public float GetSoundVolume()
        {
            return this.soundVolume;
        }

        public void SetMusicMuted(bool value)
        {
            this.musicMuted = value;
            this.SaveSettings();
        }

        public bool IsMusicMuted()
        {
            return this.musicMuted;
        }

        public void SetSoundMuted(bool value)
        {
            this.soundMuted = value;
            this.SaveSettings();
        }

        public bool IsSoundMuted()
        {
            return this.soundMuted;
        }
    }

    /// <summary>
    /// Maps a requested sound path to weighted variant paths read from a tab-separated table.
    /// </summary>
    public class SoundRegistry
    {
        readonly HashMap<Str, SoundEntry> entries = new HashMap<Str, SoundEntry>();

        public void Load()
        {
            string ffs;
            // A file under Assets is preferred when it exists; otherwise the same table comes from
            // Resources. If neither exists, the registry stays empty.
            var file = new TextFileWriter("Assets/Resources/Common/Config/SoundsRegistry.txt");
            if (file.exists())
            {
                // Carriage returns are stripped so CRLF rows split cleanly on '\n'.
                ffs = file.read(Encoding.UTF8).Replace("\r", string.Empty);
            }
            else
            {
                TextAsset textAsset = (TextAsset)Resources.Load("Common/Config/SoundsRegistry");
                if (textAsset == null)
                {
                    return;
                }

                ffs = textAsset.text.Replace("\r", string.Empty);
            }



            string[] rows = ffs.Split(new char[]
            {
                '\n'
            });
            // A row with an empty column 1 appends its column 3 path to the entry above it. Rows
            // before the first keyed row feed this placeholder, which is never stored.
            SoundEntry registryItem = new SoundEntry();
            // Starts at 1 to skip the header row. Rows with fewer than four tab-separated columns
            // are ignored.
            for (int i = 1; i < rows.Length; i++)
            {
                string[] array2 = rows[i].Split(new char[]
				{
                    '\t'
                });
                if (array2.Length < 4)
                {
                    continue;
                }
                string str = array2[1];
                if (string.IsNullOrEmpty(str))
                {
                    registryItem.values.Add(Str.create(array2[3]));
                }
                else
                {
                    registryItem = new SoundEntry
                    {
                        key = Str.create(str)
                    };
                    int num;
                    // An unparsable weight leaves 0, so the weight check passes for any
                    // non-negative roll.
                    int.TryParse(array2[2], out num);
                    registryItem.weight = num;
                    registryItem.values.Add(Str.create(array2[3]));
                    this.entries.Put(registryItem.key, registryItem);
                }
            }
        }

        /// <summary>
        /// Rolls NIMathUtils.randomNormal(0, 100). A roll below weight returns null, so the caller
        /// keeps its own path; otherwise the remainder picks a variant. Example: weight 30, roll 47
        /// and three values give 17 % 3 = index 2.
        /// </summary>
        public SoundEntry PickEntry(Str path, out int index)
        {
            index = -1;
            SoundEntry registryItem = this.entries.GetValue(path);
            if (registryItem != null)
            {
                int num = NIMathUtils.randomNormal(0, 100);
                if (num >= registryItem.weight)
                {
                    num -= registryItem.weight;
                    index = num%registryItem.values.Count;
                    return registryItem;
                }
            }
            return null;
        }
    }


    /// <summary>
    /// One keyed group of rows: weight is the roll threshold, and values holds the variant paths.
    /// </summary>
    public class SoundEntry
    {
        public Str key;
        public int weight;
        public List<Str> values = new List<Str>();
    }
}

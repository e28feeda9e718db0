/*
 * Plays named clips from a SoundDatabase over a fixed pool of AudioSources created once at
 * startup, tracking each playing sound as a PlayingAudio. Init builds the pool and indexes clips
 * by name and by group; playSound takes a free source (one whose clip is null), wraps it and adds
 * it to the shared list. Update replays finished sounds each frame until their loop count runs
 * out, advances fades, and reapplies mutes after the muted-group set changes. A source goes back
 * to the pool when its clip is cleared, either in Update or through the removal callback a
 * PlayingAudio calls when stopped.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundController : MonoBehaviour
{
  /// <summary>
  /// Init reads this right after Instantiate, so it must already be set by then, e.g. by an Awake
  /// run during that call.
  /// </summary>
  [SerializeField] public static SoundDatabase _soundDatabase;
  public SoundDatabase soundDatabase;

  /// <summary>
  /// Sounds the controller currently owns; each one holds one pool source until it is removed.
  /// </summary>
  static List<PlayingAudio> _playingAudios = new List<PlayingAudio>();
  static AudioSource[] _audioSources;
  static Dictionary<string, Clip> clipLib = new Dictionary<string, Clip>();
  /// <summary>
  /// A name added twice by MuteGroup needs two unmute calls, since List.Remove drops only one
  /// entry.
  /// </summary>
  static List<string> _mutedGroups = new List<string>();
  static Dictionary<string, Group> _groupsLib = new Dictionary<string, Group>();
  /// <summary>
  /// Per-group multipliers, created at 1 the first time Init sees a group; SetGroupVolume ignores
  /// names not in here.
  /// </summary>
  public static Dictionary<string, float> _groupVolumes = new Dictionary<string, float>();
  static GameObject go;
  /// <summary>
  /// Set by mute changes so that Update reapplies mute to every playing sound once, on the next
  /// frame.
  /// </summary>
  static bool _muteDirty = false;

  void Awake()
  {
    _soundDatabase = this.soundDatabase;
  }

  public void Update()
  {
    // Walks backwards so that RemoveAt, here or inside a Stop called from doFade, does not skip an
    // entry.
    for (int n = _playingAudios.Count - 1; n >= 0; --n)
    {
      if (!_playingAudios[n].audioSource.isPlaying)
      {
        // loops counts the plays left: 3 plays three times, while 0 or a negative count goes below
        // zero, never equals it, and repeats until stopped.
        if (--_playingAudios[n].loops == 0)
        {
          _playingAudios[n].audioSource.clip = null;
          _playingAudios.RemoveAt(n);
          continue;
        }
        _playingAudios[n].Play(0, 0, 1);
      }

      if (_playingAudios[n].IsFading)
        _playingAudios[n].doFade(Time.deltaTime);
    }

    if (_muteDirty)
    {
      _muteDirty = false;
      for (int n = _playingAudios.Count - 1; n >= 0; --n)
      {
        _playingAudios[n].Mute = isInMutedGroup(_playingAudios[n].clip);
      }
    }

  }

  [RuntimeInitializeOnLoadMethod]
  public static void Init()
  {
    Debug.Log("Init Sound Controller");
    go = Instantiate(Resources.Load("SoundControllerPrefab")) as GameObject;
    DontDestroyOnLoad(go);
    _audioSources = new AudioSource[_soundDatabase.maxAudioSources];
    for (int n = 0; n < _soundDatabase.maxAudioSources; n++)
      _audioSources[n] = go.AddComponent<AudioSource>();


    var list = _soundDatabase.clips;
    foreach (Clip clip in list)
    {
      addClipToLibrary(clip);
      // Each group name gets its own entry in both the group table and the volume table.
      foreach (string group in clip.getGroupList())
        addClipToGroup(clip, group.Trim());
    }
  }

  public static float GetGroupVolume(string a_groupName)
  {
    // Returns -1 for a group that Init never registered.
    if (!_groupVolumes.ContainsKey(a_groupName))
      return -1;
    return _groupVolumes[a_groupName];
  }

  public static void SetGroupVolume(string a_groupName, float a_volume)
  {
    if (!_groupVolumes.ContainsKey(a_groupName))
      return;
    _groupVolumes[a_groupName] = a_volume;
    // Only sounds already playing in the group are refreshed here; new sounds read the table when
    // they are constructed.
    for (int n = _playingAudios.Count - 1; n >= 0; --n)
    {
      if (_playingAudios[n].clip.groups.Contains(a_groupName))
        _playingAudios[n].updateGroupVolumeFactor(_groupVolumes);
    }
  }


  public static void changeVolume(string a_soundName, float a_volume = -1, float a_fadeTime = 0)
  {
    for (int n = _playingAudios.Count - 1; n >= 0; --n)
    {
      if (_playingAudios[n].clip.name == a_soundName)
      {
        // -1 means the clip's configured volume; a_volume is replaced on the first match, and
        // later matches share that value because names map to one Clip.
        if (a_volume == -1)
          a_volume = _playingAudios[n].clip.volume;
        _playingAudios[n].changeVolume(a_volume, a_fadeTime);
      }
    }
  }


  static void addClipToGroup(Clip a_clip, string a_group)
  {
    if (!_groupsLib.ContainsKey(a_group))
    {
      _groupsLib[a_group] = new Group(a_group);
      _groupVolumes[a_group] = 1;
    }
    _groupsLib[a_group].clips.Add(a_clip);
  }

  static void addClipToLibrary(Clip a_clip)
  {
    // After the log, Dictionary.Add throws on the repeated key, which ends Init's loop.
    if (clipLib.ContainsKey(a_clip.name))
      Debug.Log("<color=purple>SOUNDCONTROLLER:</color> Duplicate clip: " + a_clip.name);
    clipLib.Add(a_clip.name, a_clip);
  }

  public static void UpdateSoundAudioClip(string a_soundName, AudioClip a_audioClip)
  {
    // Stops every playing instance first so that no pool source keeps the old clip; an unknown
    // name makes the lookup throw.
    stopSound(a_soundName);
    Clip clip = clipLib[a_soundName];

    if (clip.audioClip != null)
    {
      clip.audioClip = null;
      System.GC.Collect();
    }

    clip.audioClip = a_audioClip;

  }

  public static void playSound(string a_soundName, int a_loops = 1, float a_volume = -1, float a_fadeInSeconds = 0, float a_delay = 0, float a_pitch = 1, int a_maxSame = 0)
  {
    // 0 means no limit; otherwise, e.g. 2 refuses a third copy of the same name.
    if (a_maxSame != 0)
    {
      if (countPlaying(a_soundName) >= a_maxSame)
        return;
    }
    AudioSource audioSource = getAvailableAudioSource();
    // Every source is busy, so the request is dropped without a message.
    if (audioSource == null)
      return;

    Clip clip = clipLib[a_soundName];
    PlayingAudio playingAudio = new PlayingAudio(clip, audioSource, removePlayingAudio, _groupVolumes);
    playingAudio.Mute = isInMutedGroup(clip);
    // -1 keeps the volume set in the constructor; any other value is scaled by the group factor in
    // changeVolume.
    if (a_volume != -1)
      playingAudio.changeVolume(a_volume);
    playingAudio.loops = a_loops;
    playingAudio.Play(a_delay, a_fadeInSeconds, a_pitch);
    _playingAudios.Add(playingAudio);
  }

  static bool isInMutedGroup(Clip clip)
  {
    foreach (string group in clip.getGroupList())
      if (_mutedGroups.Contains(group))
        return true;
    return false;
  }
  public static void stopSound(string a_soundName, float a_fadeOutSeconds = 0)
  {
    for (int n = _playingAudios.Count - 1; n >= 0; --n)
    {
      if (_playingAudios[n].clip.name == a_soundName)
        _playingAudios[n].Stop(a_fadeOutSeconds);
    }
  }

  public static void stopGroup(string a_groupName, float a_fadeOutSeconds = 0)
  {
    for (int n = _playingAudios.Count - 1; n >= 0; --n)
    {
      if (_playingAudios[n].clip.groups.Contains(a_groupName))
        _playingAudios[n].Stop(a_fadeOutSeconds);
    }
  }

  public static bool isSoundPlaying(string a_soundName)
  {
    for (int n = _playingAudios.Count - 1; n >= 0; --n)
    {
      if (_playingAudios[n].clip.name == a_soundName)
        return true;
    }
    return false;
  }

  public static int countPlaying(string a_soundName)
  {
    int count = 0;
    for (int n = _playingAudios.Count - 1; n >= 0; --n)
    {
      if (_playingAudios[n].clip.name == a_soundName)
        ++count;
    }
    return count;
  }

  public void playRandomSoundFromGroup(string a_group)
  {

  }

  public static void MuteGroup(string a_group, bool a_doMute = true)
  {
    if (a_doMute)
      _mutedGroups.Add(a_group);
    else
      _mutedGroups.Remove(a_group);
    _muteDirty = true;
  }

  public static void ResetMute()
  {
    _mutedGroups.Clear();
    _muteDirty = true;
  }

  public static bool isGroupMuted(string a_group)
  {
    return _mutedGroups.Contains(a_group);
  }

  public void pauseGroup(string a_group)
  {

  }


  /// <summary>
  /// Callback handed to every PlayingAudio; clearing the source clip is what marks the source free
  /// for getAvailableAudioSource.
  /// </summary>
  static void removePlayingAudio(PlayingAudio a_playingAudio)
  {
    a_playingAudio.audioSource.clip = null;
    _playingAudios.Remove(a_playingAudio);
  }

  static AudioSource getAvailableAudioSource()
  {
    for (int n = 0; n < _soundDatabase.maxAudioSources; n++)
      if (_audioSources[n].clip == null)
        return _audioSources[n];
    return null;
  }
}

/// <summary>
/// State for one playing clip. Fade targets are kept without the group factor, so a group volume
/// change during a fade still ends at the right level.
/// </summary>
public class PlayingAudio
{
  public AudioSource audioSource;
  public int loops;
  public Clip clip;
  bool _isFading;
  public System.Action<PlayingAudio> removePlayingAudio;

  float _targetVolume;
  float _groupVolumeFactor;
  float _startVolume;
  float _fadeDuration;
  float _fadeTime;

  bool _isFadingIn;
  bool _isFadingOut;

  public PlayingAudio(Clip a_clip, AudioSource a_audioSource, System.Action<PlayingAudio> a_removePlayingAudio, Dictionary<string, float> a_groupVolumes)
  {
    removePlayingAudio = a_removePlayingAudio;
    clip = a_clip;
    audioSource = a_audioSource;
    // Binding the clip here takes the source out of the pool at once, before Play is called.
    audioSource.clip = clip.audioClip;
    _groupVolumeFactor = clip.GroupVolumeFactor(a_groupVolumes);
    audioSource.volume = clip.volume * _groupVolumeFactor;
  }

  internal void Play(float a_delay, float a_fadeInSeconds = 0, float a_pitch = 1)
  {
    audioSource.pitch = a_pitch;
    if (a_delay == 0)
    {
      audioSource.Play();
      if (a_fadeInSeconds != 0)
      {
        // Recovers the unscaled target from the already scaled volume; with clip volume 0.8 and
        // factor 0.5 the source holds 0.4 and the target becomes 0.8.
        _targetVolume = _groupVolumeFactor == 0 ? 0 : audioSource.volume / _groupVolumeFactor;
        _startVolume = audioSource.volume = 0;
        _isFading = true;
        _fadeTime = 0;
        _fadeDuration = a_fadeInSeconds;
        _isFadingIn = true;
        _isFadingOut = false;
      }
    }
    else
    {
      // A delayed start sets up no fade, so a_fadeInSeconds applies only when a_delay is 0.
      audioSource.PlayDelayed(a_delay);
    }
  }

  internal void Stop(float a_fadeOutSeconds = 0)
  {
    if (audioSource == null)
      return;
    // An immediate stop clears all fade flags and hands this object to the removal callback; a
    // fade-out only starts a fade to 0, and doFade calls Stop() again when it ends.
    if (a_fadeOutSeconds == 0)
    {
      _isFading = false;
      _isFadingIn = false;
      _isFadingOut = false;
      audioSource.Stop();
      clip = null;
      removePlayingAudio(this);
    }
    else
    {
      _targetVolume = 0;
      _startVolume = audioSource.volume;
      _isFading = true;
      _fadeTime = 0;
      _fadeDuration = a_fadeOutSeconds;
      _isFadingIn = false;
      _isFadingOut = true;
    }
  }

  internal void updateGroupVolumeFactor(Dictionary<string, float> a_groupVolumes)
  {
    _groupVolumeFactor = clip.GroupVolumeFactor(a_groupVolumes);
    // During a fade the new factor is picked up by doFade's target on the next frame instead.
    if (!_isFading)
      audioSource.volume = clip.volume * _groupVolumeFactor;
  }


  internal void changeVolume(float a_volume, float a_fadeTime = 0)
  {
    if (audioSource == null)
      return;
    if (a_fadeTime == 0)
    {
      // a_volume is unscaled; e.g. 0.6 with factor 0.5 sets the source to 0.3.
      audioSource.volume = a_volume * _groupVolumeFactor;
    }
    else
    {
      _targetVolume = a_volume;
      _startVolume = audioSource.volume;
      _isFading = true;
      _fadeTime = 0;
      _fadeDuration = a_fadeTime;
      _isFadingIn = false;
      _isFadingOut = false;
    }
  }

  internal void doFade(float a_timePassed)
  {
    _fadeTime += a_timePassed;
    float target = _targetVolume * _groupVolumeFactor;
    // Lerp clamps t at 1, so a last frame that overshoots the duration lands exactly on the
    // target; e.g. 1 s into a 2 s fade gives the midpoint.
    audioSource.volume = Mathf.Lerp(_startVolume, target, _fadeTime / _fadeDuration);

    if (_fadeTime >= _fadeDuration)
    {
      _isFading = false;
      // Only fade-outs end by stopping; fade-ins and volume changes just stop fading.
      if (_isFadingOut)
        Stop();
    }
  }

  internal bool Mute
  {
    get { return audioSource.mute; }
    set
    {
      audioSource.mute = value;
    }
  }

  internal bool IsFading
  {
    get { return _isFading; }
  }
}

public class Group
{
  public string name;
  public List<Clip> clips = new List<Clip>();

  public Group(string a_name)
  {
    name = a_name;
  }
}

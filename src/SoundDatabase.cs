/*
 * Holds the serialized clip list and the pool size that SoundController reads at startup. Each
 * Clip pairs an AudioClip with a name, a volume and group names; setting groups through the
 * property always puts "all" first.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class SoundDatabase : ScriptableObject
{
  public List<Clip> clips = new List<Clip>();
  public int maxAudioSources = 32;

  public void AddAudioClipFromInspector(AudioClip a_audioClip, string a_groups = "sfx", string a_name = "", float a_volume = 1)
  {
    foreach (Clip clip in clips)
    {
      // An AudioClip already in the list is not added again, even under a different name.
      if (clip.audioClip == a_audioClip)
        return;
    }
    clips.Add(new Clip(a_audioClip, a_groups, a_name, a_volume));
  }

}

[System.Serializable]
public class Clip
{
  [SerializeField] AudioClip _audioClip;
  public string name = "";
  [SerializeField] List<string> _groups = new List<string>();
  public float volume = 1;

  public Clip(AudioClip a_audioClip, string a_groups, string a_name, float a_volume)
  {
    this.name = a_name;
    audioClip = a_audioClip;
    this.groups = a_groups;
    this.volume = a_volume;
  }

  public AudioClip audioClip
  {
    get { return _audioClip; }
    set
    {
      _audioClip = value;
      // An empty name falls back to the asset name, which works in the constructor because the
      // name is assigned before the clip.
      if (_audioClip != null && name == "")
        this.name = _audioClip.name;
    }
  }

  public string groups
  {
    get
    {
      return string.Join(",", _groups.ToArray());
    }

    set
    {
      // Setting groups replaces the whole list and drops blanks and repeats; " sfx, ,ui" gives
      // all,sfx,ui.
      _groups.Clear();
      if (!_groups.Contains("all"))
        _groups.Add("all");

      foreach (string s in value.Split(','))
      {
        string trimmed = s.Trim();
        if (!_groups.Contains(trimmed) && trimmed != "")
          _groups.Add(s.Trim());
      }
    }
  }

  public List<string> getGroupList()
  {
    return _groups;
  }

  public float GroupVolumeFactor(Dictionary<string, float> a_groupVolumes)
  {
    float factor = 1;
    foreach (string s in _groups)
    {
      if (a_groupVolumes.ContainsKey(s))
        factor = factor * a_groupVolumes[s];
    }
    return factor;
  }
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// audioClips index 0 is the background music; indices 4 to 9 match AudioClipType.
/// </summary>
public class MusicMgr : MonoBehaviour {
    /// <summary>
    /// 管理音频生命周期
    /// </summary>
    public List<AudioClip> audioClips;
    /// <summary>
    /// 音效音频源
    /// </summary>
    public AudioSource effectAudioSource;
    /// <summary>
    /// 背景音乐音频源
    /// </summary>
    public AudioSource bgmAudioSource;
    //人物音频原
    public AudioSource peopleAudioSource;
    static public MusicMgr instance;
    /// <summary>
    /// 音频类型，对应audioClips中的下标
    /// </summary>
    public enum AudioClipType
    {
        BGM = 4,
        TouchButton = 5,
        ChooseColor = 6,
        Painting = 7,
        Scroll = 8,
        ChooseModel = 9,
    };
    /// <summary>
    /// 游戏物体一创建
    /// </summary>
    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        PlayList();
    }
    void Update()
    {
        // Restarts music whenever it stops, including after any external Stop.
        if (!bgmAudioSource.isPlaying)
        {
            PlayList();
        }
    }
    /// <summary>
    /// 播放背景音乐列表
    /// </summary>
    private void PlayList()
    {
        bgmAudioSource.clip = audioClips[0];
        bgmAudioSource.Play();
        bgmAudioSource.loop = true;


    }
    /// <summary>
    /// 依据音频类型播放音效
    /// </summary>
    /// <param name="clipType"></param>
    public void PlayEffect(AudioClipType clipType)
    {
        PlayClipEffect(audioClips[(int)clipType]);
    }
    /// <summary>
    /// 停止当前音效并从头播放新的音效
    /// </summary>
    /// <param name="audioClip"></param>
    private void PlayClipEffect(AudioClip audioClip)
    {
        effectAudioSource.Stop();
        effectAudioSource.clip = audioClip;
        effectAudioSource.Play();
    }
    private void PlayClipPeople(AudioClip audioClip)
    {
        peopleAudioSource.Stop();
        peopleAudioSource.clip = audioClip;
        peopleAudioSource.Play();
    }
    /// <summary>
    /// 音效音量
    /// </summary>
    /// <param name="value"></param>
    public void SetEffiectVolume(float value)
    {
        effectAudioSource.volume = value;
        peopleAudioSource.volume = value;
    }
    /// <summary>
    /// 绘画、保存时音效
    /// </summary>
    public void SetPaintVolume()
    {
        if (!effectAudioSource.isPlaying)
        {
            // It plays only when no effect is playing, so repeated calls while painting do not
            // restart the clip.
            PlayClipEffect(audioClips[(int)AudioClipType.Painting]);
        }
    }
    /// <summary>
    /// 环形滑动时音效
    /// </summary>
    public void SetScrollVolume()
    {
        PlayClipEffect(audioClips[(int)AudioClipType.Scroll]);
    }
    /// <summary>
    /// 加载人物语音
    /// 
    /// tmpName 加载的名字 用哪个加载 nMusic 那句话
    /// </summary>
    /// <param name="tmpName"></param>
    /// <param name="nMusic"></param>
    public void LoadMusic(string tmpName, int nMusic)
    {
        ///人物语音播报
        AudioClip tmpAudioClip = null;
        // -2 plays "<name>/<name>_UI" after half a second and cancels any earlier pending one; -1
        // plays "_over"; any other number plays "_<n>". Missing clips play nothing.
        switch (nMusic)
        {
            case -2:
                StopAllCoroutines();
                StartCoroutine(DelayLoadUI(tmpAudioClip, tmpName));
                break;
            case -1:
                tmpAudioClip = Resources.Load<AudioClip>(tmpName + "/" + tmpName + "_over");
                break;
            default:
                tmpAudioClip = Resources.Load<AudioClip>(tmpName + "/" + tmpName + "_" + nMusic);
                break;
        }
        if (tmpAudioClip != null)
        {
            PlayClipPeople(tmpAudioClip);
        }
    }
    IEnumerator DelayLoadUI(AudioClip audioClip, string tmpName)
    {
        yield return new WaitForSeconds(0.5f);
        audioClip = Resources.Load<AudioClip>(tmpName + "/" + tmpName + "_UI");
        if (audioClip != null)
        {
            PlayClipPeople(audioClip);
        }
    }
    /// <summary>
    /// 背景音乐音量
    /// </summary>
    /// <param name="value"></param>
    public void SetBGMVolume(float value)
    {
        bgmAudioSource.volume = value;
    }

}

/*
 * Plays looping background music and one-shot clips through the AudioSource of the object tagged
 * GUI Camera, which a coroutine started from Start polls for every frame. Music clips are cached
 * by name. An uncached name is downloaded as an asset bundle and starts only if music is still
 * enabled and no other name was requested in the meantime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundMgr : ISystem
{
    public SoundMgr()
    {
        SoundMgr.Instance = this;
    }

    public static SoundMgr Instance { get; private set; }

    public void Start()
    {
        music = CVar.GetSafeCvar("music", true);
        Fiber.Instance.StartCoroutine(SetAudio());
    }

    IEnumerator SetAudio()
    {
        GameObject go = GameObject.FindGameObjectWithTag("GUI Camera");
        
        while (go == null)
        {
            yield return null;
            go = GameObject.FindGameObjectWithTag("GUI Camera");
        }
        
        audio = go.audio;


    }

    public void ShutDown()
    {
        SoundMgr.Instance = null;
    }

    /// <summary>  
    /// 播放音乐  
    /// </summary>  
    public void PlayMusic(string name)
    {
        // Nothing is recorded while music is off, so curName keeps the last request made while
        // music was enabled.
        if ( !music.Boolean ) return;

        curName = name;
        AudioClip clip = null;
        if ( map.TryGetValue(name, out clip) )
        {
            audio.clip = clip;
            audio.loop = true;
            audio.Play();
        }
        else
        {
            Fiber.Instance.StartCoroutine(CoPlayMusic(name));
        }
    }


    /// <summary>  
    /// 停止音乐  
    /// </summary>  
    public void StopMusic()
    {
        if ( audio != null )
        {
            audio.clip = null;
            audio.Stop();
        }


    }

    IEnumerator CoPlayMusic(string name)
    {
        WWW www = DownLoad.Load(name);
        yield return www;
        AudioClip clip = www.assetBundle.mainAsset as AudioClip;
        map[name] = clip;
        // A later PlayMusic call changes curName, so an older download only caches its clip and
        // does not play it.
        if ( music.Boolean && name == curName )
        {
            audio.clip = clip;
            audio.loop = true;
            audio.Play();
        }
    }

    public void PlayClip(AudioClip clip)
    {
        if ( audio != null )
        {
            // PlayOneShot leaves the music clip in place and plays over it.
            audio.PlayOneShot(clip);
        }
    }


    CVar music;
    AudioSource audio;
    Dictionary<string, AudioClip> map = new Dictionary<string, AudioClip>();
    string curName = string.Empty;


}

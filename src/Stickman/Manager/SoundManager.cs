/*
 * Plays looping background music and one-shot sound effects through two AudioSources that Awake
 * creates, one on this object and one on a child object. Clips are loaded through ResourceManager
 * on first request and kept in a cache keyed by path, which PreloadSound can fill ahead of time.
 * Enable flags gate playback: turning one off stops its source, and turning music back on can
 * restart the current clip. Awake must run before any play or stop call, because those calls use
 * the sources it creates.
 */
using UnityEngine;
using AFramework;
using Stickman.Config;
using System.Collections.Generic;

namespace Stickman.Manager
{
    public class SoundManager:SingletonMono<SoundManager>
    {
        private AudioSource mMusicHandler;
        private AudioSource mSFXHandler;
        private bool mSFXEnable=true;
        private bool mMusicEnable=true;

        public int MaxSFX = 10;
        /// <summary>
        /// Entries are never removed here, so every requested clip stays referenced for this
        /// manager's lifetime.
        /// </summary>
        private Dictionary<string, AudioClip> DataCache = new Dictionary<string, AudioClip>();

        private void Awake()
        {
            mMusicHandler = gameObject.AddComponent<AudioSource>();
            mMusicHandler.playOnAwake = false;
            mMusicHandler.loop = true;
            mMusicHandler.volume = 0.5f;

            // Effects get their own source on a child object, so stopping effects leaves the music
            // source untouched.
            GameObject sfxObject = new GameObject();
            sfxObject.transform.parent = transform;
            mSFXHandler = sfxObject.AddComponent<AudioSource>();
            mSFXHandler.loop = false;
            mSFXHandler.volume = 0.3f;
        }

        public void PreloadSound()
        {
            for (int i = 0; i < GameDefaultConfig.Sound_Music_Normal.Length; i++)
            {
                DataCache[GameDefaultConfig.Sound_Music_Normal[i]] = ResourceManager.Load<AudioClip>(GameDefaultConfig.Sound_Music_Normal[i]);
            }
            DataCache[GameDefaultConfig.Sound_Sfx_CollectCoin] = ResourceManager.Load<AudioClip>(GameDefaultConfig.Sound_Sfx_CollectCoin);
            DataCache[GameDefaultConfig.Sound_Sfx_Evol] = ResourceManager.Load<AudioClip>(GameDefaultConfig.Sound_Sfx_Evol);
            DataCache[GameDefaultConfig.Sound_Sfx_Reborn] = ResourceManager.Load<AudioClip>(GameDefaultConfig.Sound_Sfx_Reborn);
        }


        public void SetSFXState(bool enable)
        {
            mSFXEnable = enable;
            if (!enable)
                StopSFX();
        }

        public void SetMusicState(bool enable,bool resume=true)
        {
            mMusicEnable = enable;
            // With resume false, music is marked enabled but stays silent until PlayMusic is
            // called.
            if(!enable)
                StopMusic();
            else if(!mMusicHandler.isPlaying&&resume)
                mMusicHandler.Play();
        }

        public void PlayMusic(string music_path)
        {
            if (!mMusicEnable)
                return;
            if (!DataCache.ContainsKey(music_path))
                DataCache[music_path] = ResourceManager.Load<AudioClip>(music_path);
            // A call for the clip already assigned leaves it running instead of restarting it; a
            // different clip stops the old one before swapping.
            if(DataCache[music_path]!=mMusicHandler.clip)
            {
                mMusicHandler.Stop();
                mMusicHandler.clip = DataCache[music_path];
            }
            if(!mMusicHandler.isPlaying)
                mMusicHandler.Play();
        }

        public void StopMusic()
        {
            if (mMusicHandler.isPlaying)
                mMusicHandler.Stop();
        }


        public void PlaySFX(string sfx_path)
        {
            if (!mSFXEnable)
                return;
            if(!DataCache.ContainsKey(sfx_path))
                DataCache[sfx_path] = ResourceManager.Load<AudioClip>(sfx_path);
            // PlayOneShot lets overlapping effects mix on one source, and StopSFX cuts all of them
            // at once.
            mSFXHandler.PlayOneShot(DataCache[sfx_path]);
        }

        public void StopSFX()
        {
            if (mSFXHandler.isPlaying)
                mSFXHandler.Stop();
        }
    }
}

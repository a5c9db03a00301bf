/*
 * Groups managed audio sets into named volume channels and derives each source's volume as global
 * volume × channel master volume × the set's desired volume. Channels is a static registry created
 * with "music" and "sfx". Register picks a set's channel by finding a channel name inside the clip
 * name. Changing the global or a channel volume pushes the new value to every affected source.
 * Fades run as coroutines through Coroutines.Run. A source fade deactivates its set when done,
 * while a channel fade repeatedly resets the channel's master volume.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChannelData : Channel
{
        public List<ManagedAudioSet> clips;
        float volume;
        string _name="";
        public ChannelData(string n)
        {
                _name = n;
                clips = new List<ManagedAudioSet>();
                masterVolume = 1;
        }

        public float masterVolume
        {
                get { return volume; }
                set { volume = value; }
        }

        public string name
        {
                get {return _name;}
        }

        public ManagedAudioSet this[int index]
        {
                get { return clips[index]; }
        }

        public int Count
        {
                get { return clips.Count; }
        }

        public void Add(ManagedAudioSet clip)
        {
                clips.Add(clip);
        }

        public void Remove(ManagedAudioSet clip)
        {
                clips.Remove(clip);
        }

        /// <summary>
        /// Starts from the source's current volume. If the source is missing or destroyed, it
        /// returns null and no fade runs.
        /// </summary>
        public Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float tgt, float duration)
        {
                float src = 0;
                if (aus)
                {
                        src = aus.volume;
                }
                else
                {
                        return null;//nothing to fade off
                }
                return Coroutines.Run(Fade(mas, aus, src, tgt, duration));
        }

        public Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus,float src, float tgt, float duration)
        {
                return Coroutines.Run(Fade(mas, aus, src, tgt, duration));
        }

        System.Collections.IEnumerator Fade(ManagedAudioSet mas, AudioSource aus, float src, float tgt, float duration)
        {     
                var timer = new Timer(duration);
                while (!timer.expired)
                {
                        aus.volume = Mathf.Lerp(src, tgt, timer.progress);
                        yield return null;
                }

                // Setting the target after the loop makes sure the final volume is exact even if
                // no frame landed at progress 1. After that, the whole set is deactivated.
                aus.volume = tgt;
                mas.Inactivate();

                yield break;
        }

        public void Update(ManagedAudioSet mas)
        {
                foreach(var aus in mas.sources){
                    // With global 0.5, master 0.8 and desired 1, the source volume is 0.4.
                    if (aus) aus.volume = Channels.globalVolume * masterVolume * mas.desiredVolume;
                }
        }

        public void Update()
        {
                foreach (var clip in clips)
                {
                        Update(clip);
                }
        }
}

public class Channels
{
        static Dictionary<string, Channel> channelMap;
        static float _globalVolume=1f;

        static Channels()
        {
                channelMap = new Dictionary<string, Channel>();
                AddChannel("music");
                AddChannel("sfx");
        }

        public static float globalVolume
        {
                get {return _globalVolume;}
                set {_globalVolume=value; UpdateChannels();}
        }

        public static Channel GetChannel(string name)
        {
                return channelMap[name];
        }

        public static void AddChannel(string channel)
        {
                // Dictionary.Add throws if a channel with this name already exists.
                channelMap.Add(channel, new ChannelData(channel));
        }


        public static Channel GetChannelFromClipName(string name)
        {
                 // This is a substring test, so "sfx_click" maps to "sfx". If a name contains more
                 // than one key, the channel the enumeration reaches first is used.
                 foreach (var channel in channelMap)
                {
                        if (name.IndexOf(channel.Key) >= 0)
                        {
                                return channel.Value;
                        }
                }
                Debug.LogError(name + "  is not recognized as Audio channel");
                 return null;
        }

        /// <summary>
        /// The clip name has to contain a channel key, because the channel found here is used
        /// without a null check. Clips that are null are skipped.
        /// </summary>
        public static void Register(ManagedAudioSet mc)
        {
                 if(mc.clip!=null){
                Channel channel = GetChannelFromClipName(mc.clip.name);
                channel.Add(mc);
                mc.channel = channel;
            }
        }

        /// <summary>
        /// This relies on the channel that Register stored on the set.
        /// </summary>
        public static void Unregister(ManagedAudioSet mc)
        {
                if (mc.clip != null)
                {
                        mc.channel.Remove(mc);
                }
        }

        public static Dictionary<string, Channel>.KeyCollection GetChannelNames()
        {
                return channelMap.Keys;
        }

        public static float VolumeForClip(ManagedAudioSet mc, float desired)
        {
                 return globalVolume * mc.channel.masterVolume * desired;
        }

        public static void SetVolumeForChannel(string channel,float volume)
        {
                var c=channelMap[channel];

                SetVolumeForChannel(c,volume);
                
        }

        public static void SetVolumeForChannel(Channel c,float volume)
        {       
 
          c.masterVolume=volume;
          c.Update();
 
        }


        /// <summary>
        /// Unlike the other lookups, an unknown name is logged and gives 0 instead of throwing.
        /// </summary>
        public static float GetVolumeForChannel(string channel)
        {
                if(!channelMap.ContainsKey(channel)){
                        Debug.Log("Channel '"+channel+"' does not exist!");
                        return 0f;
                }
                return channelMap[channel].masterVolume;
        }

        private static void UpdateChannels()
        {
                foreach (var channel in channelMap.Values)
                {
                        channel.Update();
                }
        }

        public static void FadeVolumeForChannel(string channel, float toVolume, float duration)
        {
                var c = channelMap[channel];
                Coroutines.Run(FadeChannel(c, toVolume, duration));
        }

        static System.Collections.IEnumerator FadeChannel(Channel c, float toVolume, float duration)
        {
                // This uses TimerReal rather than the Timer used by the other fades.
                var timer = new TimerReal(duration);
                var fromVolume = c.masterVolume;
                while (!timer.expired)
                {
                        SetVolumeForChannel(c, Mathf.Lerp(fromVolume, toVolume, timer.progress));
                        yield return null;
                }

                // Lerp at 1 equals toVolume, so the last step lands exactly on the target.
                SetVolumeForChannel(c, Mathf.Lerp(fromVolume, toVolume, 1f));

                yield break;
        }

    public static void Update(ManagedAudioSet mas)
    {
         mas.channel.Update(mas);
    }
}

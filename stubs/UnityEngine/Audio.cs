// Stand-in for Unity's AudioSource and AudioClip: no sound; volume and playing state for the blank clip's length (real time) are kept.
using System;

namespace UnityEngine
{
   public class AudioClip : Object
   {
      int _samples, _channels, _frequency;
      float[] _data;

      AudioClip() { }

      public int samples { get { return _samples; } }
      public int channels { get { return _channels; } }
      public int frequency { get { return _frequency; } }
      public float length { get { return _frequency == 0 ? 0 : (float)_samples / _frequency; } }

      public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
         return new AudioClip { name = name, _samples = lengthSamples, _channels = channels, _frequency = frequency };
      }

      float[] Data { get { return _data ?? (_data = new float[_samples * _channels]); } }

      public bool GetData(float[] data, int offsetSamples) {
         Array.Copy(Data, offsetSamples * _channels, data, 0, Math.Min(data.Length, Data.Length - offsetSamples * _channels));
         return true;
      }

      public bool SetData(float[] data, int offsetSamples) {
         Array.Copy(data, 0, Data, offsetSamples * _channels, Math.Min(data.Length, Data.Length - offsetSamples * _channels));
         return true;
      }

      /// <summary>The blank placeholder sound: one second of silence.</summary>
      internal static readonly AudioClip blank = Create("blank", 1000, 1, 1000, false);
   }

   public class AudioSource : Behaviour
   {
      public float volume = 1;
      public bool mute;
      [NonSerialized] bool _playing, _paused;
      [NonSerialized] double _startedAt, _pausedAfter;

      /// <summary>Every sound is the blank placeholder.</summary>
      public bool isPlaying { get { return _playing && Engine.realtime - _startedAt < AudioClip.blank.length; } }

      /// <summary>From the start, or on from where Pause left it.</summary>
      public void Play() {
         _startedAt = Engine.realtime - (_paused ? _pausedAfter : 0);
         _playing = true;
         _paused = false;
      }

      public void Pause() {
         if( !isPlaying ) return;
         _pausedAfter = Engine.realtime - _startedAt;
         _playing = false;
         _paused = true;
      }

      public void Stop() { _playing = _paused = false; }
   }
}

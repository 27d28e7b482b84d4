// Stand-in for the sprite toolkit's PackedSprite and UVAnimation: animations play by name or index for their frame count at
// their frame rate (unscaled simulated time); an animation the sprite does not hold is a blank one-frame placeholder.
using System;
using UnityEngine;

public class UVAnimation {
   public string name;
   public float framerate;
   private int frameCount;

   public UVAnimation(string name, int frameCount, float framerate) {
      this.name = name; this.frameCount = frameCount; this.framerate = framerate;
   }

   public int GetFrameCount() { return frameCount; }
}

public class PackedSprite : SpriteRoot {
   public UVAnimation[] animations = new UVAnimation[0];
   private int curAnimIndex;
   private bool playing;
   private float endTime;

   public int CurAnimIndex { get { return curAnimIndex; } }

   public UVAnimation GetCurAnim() { return curAnimIndex < animations.Length ? animations[curAnimIndex] : null; }

   // A name it does not hold gets a blank one-frame animation, kept from then on.
   public UVAnimation GetAnim(string name) {
      int i = Array.FindIndex(animations, a => a.name == name);
      return i >= 0 ? animations[i] : Add(new UVAnimation(name, 1, 30f));
   }

   public void PlayAnim(string name) { UVAnimation a = GetAnim(name); PlayAnim(Array.IndexOf(animations, a)); }

   public void PlayAnim(int index) {
      while (animations.Length <= index) Add(new UVAnimation("", 1, 30f));
      curAnimIndex = index;
      playing = true;
      endTime = Time.realtimeSinceStartup + animations[index].GetFrameCount() / animations[index].framerate;
   }

   public bool IsAnimating() { return playing && Time.realtimeSinceStartup < endTime; }

   public void SetCurFrame(int index) {
      UVAnimation a = GetCurAnim();
      endTime = Time.realtimeSinceStartup + (a.GetFrameCount() - index) / a.framerate;
   }

   public void SetFrame(string anim, int frameNum) {
      UVAnimation a = GetAnim(anim);
      curAnimIndex = Array.IndexOf(animations, a);
      playing = false;
   }

   public void PauseAnim() { playing = false; }
   public void StopAnim() { playing = false; }

   private UVAnimation Add(UVAnimation a) {
      Array.Resize(ref animations, animations.Length + 1);
      animations[animations.Length - 1] = a;
      return a;
   }
}

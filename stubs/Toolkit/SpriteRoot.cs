// Stand-in for the GUI/sprite toolkit's sprite base: size and offset are kept and read back.
using UnityEngine;

public class SpriteRoot : MonoBehaviour {
   public float width;
   public float height;
   public Vector3 offset;

   public void SetSize(float w, float h) { width = w; height = h; }
   public void SetOffset(Vector3 o) { offset = o; }
   public void SetColor(Color c) { }
   public void Hide(bool tf) { }

   // Nothing is drawn: the size and offset set before this call are what the sprite shows.
   public void UpdateCamera() { }

   // Corners in the sprite's local space, the sprite centred on its offset.
   public Vector3 UnclippedTopLeft { get { return offset + new Vector3(-width / 2f, height / 2f, 0); } }
   public Vector3 UnclippedBottomRight { get { return offset + new Vector3(width / 2f, -height / 2f, 0); } }
}

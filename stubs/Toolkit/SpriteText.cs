// Stand-in for the toolkit's SpriteText: keeps its text and colour and measures it in a fixed-width font whose
// characters are characterSize high and half as wide; SetMaxWidth wraps lines on words.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpriteText : MonoBehaviour {
   public string Text { get; set; } = "";
   public Color color = Color.white;
   public float characterSize = 8f;
   private float maxWidth;

   public float BaseHeight { get { return characterSize; } }

   public float TotalWidth {
      get { float w = 0; foreach (string line in DisplayLines()) w = Mathf.Max(w, GetWidth(line)); return w; }
   }

   public float GetWidth(string s) { return s.Length * characterSize / 2f; }

   public void SetMaxWidth(float w) { maxWidth = w; }

   public int GetDisplayLineCount() { return DisplayLines().Count; }

   private List<string> DisplayLines() {
      List<string> lines = new List<string>();
      foreach (string raw in (Text ?? "").Replace("\r", "").Split('\n')) {
         string line = "";
         foreach (string word in raw.Split(' ')) {
            string longer = line.Length == 0 ? word : line + " " + word;
            if (maxWidth > 0 && line.Length > 0 && GetWidth(longer) > maxWidth) { lines.Add(line); line = word; }
            else line = longer;
         }
         lines.Add(line);
      }
      return lines;
   }
}

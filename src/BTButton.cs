using UnityEngine;

/// <summary>
/// The game's button: a UIButton that also keeps the offset of its tiled texture.
/// </summary>
public class BTButton : UIButton
{
   public Vector2 tilingOffset { get; set; }
}

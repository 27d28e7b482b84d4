/// <summary>
/// Drawing layers: FixedSpriteLayer puts a higher layer nearer the camera. Each lane's AP/HP text
/// is above its troops and lower lanes are in front; the overlay and expanded card are above the
/// battle.
/// </summary>
public enum SpriteLayer
{
   Default,
   TroopSpritesA,
   APHPTextA,
   TroopSpritesB,
   APHPTextB,
   TroopSpritesC,
   APHPTextC,
   GUI,
   ExpandedCardOverlay,
   ExpandedCardBackground,
   DialogBlack2
}

/// <summary>
/// The enemy commanders; the numbers index the per-commander arrays and are saved. SgtSlam is the
/// tutorial, Fancybot to HateBit the campaign in order, ShadowNerd the extra one.
/// </summary>
public enum EnemyCommander
{
   None = 0,
   SgtSlam = 1,
   Fancybot = 2,
   Stardog = 3,
   CplKrak = 4,
   Cytosinor = 5,
   SgtBlok = 6,
   Cosblast = 7,
   Uracillon = 8,
   HateBit = 9,
   ShadowNerd = 10
}

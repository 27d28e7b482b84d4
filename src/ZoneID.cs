/// <summary>
/// The 21 zones of a lane from left (blue) to right (yellow). Zones 0 and 20 are the bases, 1 and
/// 19 the tubes where troops deploy; One and NineTeen are other names for the tubes.
/// </summary>
public enum ZoneID
{
   BlueBase = 0,
   BlueTube = 1,
   One = BlueTube,
   Blue8 = 2,
   Blue7 = 3,
   Blue6 = 4,
   Blue5 = 5,
   Blue4 = 6,
   Blue3 = 7,
   Blue2 = 8,
   Blue1 = 9,
   Midway = 10,
   Yellow1 = 11,
   Yellow2 = 12,
   Yellow3 = 13,
   Yellow4 = 14,
   Yellow5 = 15,
   Yellow6 = 16,
   Yellow7 = 17,
   Yellow8 = 18,
   YellowTube = 19,
   NineTeen = YellowTube,
   YellowBase = 20
}

/// <summary>
/// Names the two values a buff or debuff works on: AP and HP.
/// </summary>
public enum BuffDebuffType
{
   AP,
   HP
}

/// <summary>
/// One abilities row: column 0 is name and column 1 is big_card.
/// </summary>
public class CsvAbility : Csv
{
	public CsvAbility() 
	{
	}
	
	public string name;
	public string big_card;
}

/// <summary>
/// Holds one card row as strings. GetCsvItemArray fills columns 0 to 16 in its own order, and
/// GetCsvCardsArray then derives code from name.
/// </summary>
public class CsvCard : Csv
{
	public CsvCard() 
	{
	}
	
	public string code;
	public string owner;
	public string race;
	public string role;
	public string type;
	public string tactic_targets;
	public string name;
	public string ap;
	public string hp;
	public string cost;
	public string meta_cost;
	public string hand_priority;
	public string lane_priorities;
	public string size;
	public string rarity;
	public string ability1;
	public string ability1param;
	public string ability2;
	public string ability2param;
}

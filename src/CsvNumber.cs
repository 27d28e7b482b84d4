/// <summary>
/// One numbers row: columns 0 to 2 fill number, commander and rarity. Match log rows use this class
/// too.
/// </summary>
public class CsvNumber : Csv
{
    public CsvNumber()
    {
    }
    
    public string number;
	public string commander;
	public string rarity;
}

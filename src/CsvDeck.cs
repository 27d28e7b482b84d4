/// <summary>
/// One decks row: columns 0, 1 and 2 fill deck_name, card and qty.
/// </summary>
public class CsvDeck : Csv
{
	public CsvDeck()
    {
    }
    
    public string deck_name;
	public string card;
	public string qty;
}

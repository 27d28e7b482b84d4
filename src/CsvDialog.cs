/// <summary>
/// One dialog row: columns 0 to 2 fill commander, situation and quote.
/// </summary>
public class CsvDialog : Csv
{
	public CsvDialog() {
	}
	
	public string commander;
	public string situation;
	public string quote;
}

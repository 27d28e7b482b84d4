/// <summary>
/// Csv record pairing an event name with its amount, both strings.
/// </summary>
public class CsvScoring : Csv
{
	public string event_name;
	public string amount;
}

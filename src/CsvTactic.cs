/// <summary>
/// Csv record naming a tactic and its small and big card strings.
/// </summary>
public class CsvTactic : Csv
{
	public string name;
	public string small_card;
	public string big_card;
}

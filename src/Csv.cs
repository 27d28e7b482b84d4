/// <summary>
/// Empty base for the row classes that GetCsvItemArray returns as ICsv.
/// </summary>
public class Csv : ICsv
{
	public Csv() 
	{
	}
}

/// <summary>
/// Csv record of commander columns; each value, hp and level included, is held as a string.
/// </summary>
public class CsvCommander : Csv
{
	public string name;
	public string level;
	public string hp;
	public string hand_size;
	public string meta_t1;
	public string meta_t2;
	public string meta_t3;
	public string meta_t4;
	public string meta_t5;
	public string meta_t6;
	public string meta_t7;
	public string meta_t8;
	public string meta_t9;
}

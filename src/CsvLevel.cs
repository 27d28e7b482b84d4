/// <summary>
/// One row of the levels table, filled from columns 0 to 15 in declaration order.
/// </summary>
public class CsvLevel : Csv
{
	public CsvLevel()
    {
    }
    
    public string level;
	public string xp;
	public string flavor_text;
	public string base_health;
	public string calculator_numerals;
    public string calculord_numerals;
	public string hand_cards;
	public string mult_FANCYBOT;
	public string mult_STARDOG;
	public string mult_CPL_KRAK;
	public string mult_CYTOSINOR;
	public string mult_SGT_BLOK;
	public string mult_COSBLAST;
	public string mult_URACILLON;
	public string mult_HATE_BIT;
	public string mult_SHADOW_NERD;
}

/*
 * Loads CSV text and turns each data row into one of the Csv row classes. The text comes from a
 * Unity Resources TextAsset under CSV/, or from a file on disk for the match log. Each public
 * getter passes a row type and resource name to GetCsvItemArray. That method splits the text into
 * lines and splits each line at commas outside double quotes, stripping the quotes. It uses the
 * first line only as a header for the field count and maps later columns to fields by position.
 * GetCsvCardsArray then post-processes the card rows to derive each card's code.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Utility class for loading csv files into code-accessible classes
/// </summary>

public class CsvReaderX
{
	public static List<ICsv> GetCsvCardsArray()
	{
		List<ICsv> csvArray = GetCsvItemArray(typeof(CsvCard), "cards");
			
		foreach(CsvCard card in csvArray)
		{
			// The code starts as the Base64 of the name's UTF-8 bytes, with every character
			// outside A-Z, a-z and 0-9 removed, so padding, plus and slash signs drop out.
			byte[] byteArray = Encoding.UTF8.GetBytes(card.name);
			card.code = Regex.Replace(Convert.ToBase64String(byteArray), @"[^A-Za-z0-9]", string.Empty);
			// That string is wrapped with the first and last character of the name, so a name of
			// ab gives a code starting with a and ending with b. The name needs at least one
			// character for both Substring calls.
			card.code = card.name.Substring(0,1) + card.code + new string(card.name.Reverse().ToArray()).Substring(0,1);
		}
		
		return csvArray;
	}
	
	public static List<ICsv> GetCsvAbilitiesArray()
	{
		return GetCsvItemArray(typeof(CsvAbility), "abilities");
	}
	
	public static List<ICsv> GetCsvDialogArray()
	{
		return GetCsvItemArray(typeof(CsvDialog), "dialog");
	}
	
    public static List<ICsv> GetCsvDecksArray()
    {
        return GetCsvItemArray(typeof(CsvDeck), "decks");
    }

    public static List<ICsv> GetCsvTacticsArray()
    {
        return GetCsvItemArray(typeof(CsvTactic), "tactics");
    }

    public static List<ICsv> GetCsvCommandersArray()
    {
        return GetCsvItemArray(typeof(CsvCommander), "commanders");
    }
		
    public static List<ICsv> GetCsvLevelsArray()
    {
        return GetCsvItemArray(typeof(CsvLevel), "levels");
    }

    public static List<ICsv> GetCsvScoringArray()
    {
        return GetCsvItemArray(typeof(CsvScoring), "scoring");
    }

    public static List<ICsv> GetCsvNumberArray()
    {
        return GetCsvItemArray(typeof(CsvNumber), "numbers");
    }

    /// <summary>
    /// Parses the match log with the CsvNumber mapping, so only its first three columns are kept.
    /// </summary>
    public static List<ICsv> GetCsvCurrentGameLogArray()
    {
        return GetCsvItemArray(typeof(CsvNumber), string.Empty, true);
    }
    
    /// <summary>
    /// Builds one object of targetType per data row. Rows whose field count differs from the
    /// header's are dropped without notice. An unrecognised targetType gives an empty list plus one
    /// warning per row of matching width.
    /// </summary>
    public static List<ICsv> GetCsvItemArray(Type targetType, string filename, bool isCurrentGameLog = false)
    {
        List<ICsv> csvArray = new List<ICsv>();
        string stringData = string.Empty;

        if (isCurrentGameLog)
        {
            // A relative path, so File.ReadAllText resolves it against the process working
            // directory.
            stringData = File.ReadAllText("log/match.log.csv");
        }
        else
        {
            // Resources.Load returns null when no TextAsset exists at CSV/filename in a Resources
            // folder, and the next line reads its text, so the asset must exist.
            TextAsset csvData = Resources.Load("CSV/" + filename) as TextAsset;
            stringData = csvData.text;
        }
        
        // Lines are split on the newline character only. Blank or whitespace-only lines are
        // skipped below but still advance index i.
        string[] splitStringData = stringData.Split('\n');
		
		//###
		//### First we use RegEx to seperate commas that are enclosed in double quotes
		//### Then we remove any double quotes that surround individual array entries
		//### Otherwise the csv will show double quotes on mission briefs, etc.
		//###
		int expectedFieldCount = 0;
		 
        for (int i = 0; i < splitStringData.Length; i++)
        {
            if (!splitStringData[i].Trim().Equals(string.Empty))
            {
                // The lookahead matches a comma only when an even number of double quotes follows
                // it up to the end of the line, meaning it lies outside a quoted field: a,"b,c",d
                // splits into a, "b,c" and d.
                var regex = new Regex(",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
                string[] splitAtCommas = regex.Split(splitStringData[i]);
				
				for (int j = 0; j < splitAtCommas.Length; j++)
				{
					// Leading quotes and spaces and trailing quotes are stripped, so "b,c" becomes
					// b,c. A quote in the middle of a field is kept.
					splitAtCommas[j] = splitAtCommas[j].TrimStart(new char[]{'"', ' '});
					splitAtCommas[j] = splitAtCommas[j].TrimEnd(new char[]{'"'});
				}
				
				// The header row only sets the expected width and never becomes an object.
				if (i == 0)
				{
					// If line 0 is blank this stays 0 and no later row can match.
					expectedFieldCount = splitAtCommas.Length;
				}
				else
				{
					// A matching count does not prove there are enough columns: each branch reads
					// up to a fixed column index, so the header needs at least that many fields.
					if (splitAtCommas.Length != expectedFieldCount)
	                {
	                }
	                else if (targetType == typeof(CsvAbility))
	                {
	                    CsvAbility ability = new CsvAbility();
	                    ability.name = splitAtCommas[0];
						ability.big_card = splitAtCommas[1];
						
						csvArray.Add(ability);
					}
					else if (targetType == typeof(CsvCard))
					{
						CsvCard card = new CsvCard();
						// Column order here differs from CsvCard's field order: hand_priority and
						// lane_priorities come last, at 15 and 16, and code and race are not read
						// from the file.
						card.owner = splitAtCommas[0];
						card.role = splitAtCommas[1];
						card.type = splitAtCommas[2];
						card.tactic_targets = splitAtCommas[3];
						card.name = splitAtCommas[4];
						card.ap = splitAtCommas[5];
						card.hp = splitAtCommas[6];
						card.cost = splitAtCommas[7];
						card.meta_cost = splitAtCommas[8];
						card.size = splitAtCommas[9];
						card.rarity = splitAtCommas[10];
						card.ability1 = splitAtCommas[11];
						card.ability1param = splitAtCommas[12];
						card.ability2 = splitAtCommas[13];
						card.ability2param = splitAtCommas[14];
						card.hand_priority = splitAtCommas[15];
						card.lane_priorities = splitAtCommas[16];
						
						csvArray.Add(card);
					}
					else if (targetType == typeof(CsvCommander))
					{
						CsvCommander commander = new CsvCommander();
						commander.name = splitAtCommas[0];
						commander.level = splitAtCommas[1];
						commander.hp = splitAtCommas[2];
						commander.hand_size = splitAtCommas[3];
						commander.meta_t1 = splitAtCommas[4];
						commander.meta_t2 = splitAtCommas[5];
						commander.meta_t3 = splitAtCommas[6];
						commander.meta_t4 = splitAtCommas[7];
						commander.meta_t5 = splitAtCommas[8];
						commander.meta_t6 = splitAtCommas[9];
						commander.meta_t7 = splitAtCommas[10];
						commander.meta_t8 = splitAtCommas[11];
						commander.meta_t9 = splitAtCommas[12];
						
						csvArray.Add(commander);
					}
					else if (targetType == typeof(CsvDeck))
					{
						CsvDeck deck = new CsvDeck();
						deck.deck_name = splitAtCommas[0];
						deck.card = splitAtCommas[1];
						deck.qty = splitAtCommas[2];
						
						csvArray.Add(deck);
					}
					else if (targetType == typeof(CsvDialog))
					{
						CsvDialog dialog = new CsvDialog();
						dialog.commander = splitAtCommas[0];
						dialog.situation = splitAtCommas[1];
						dialog.quote = splitAtCommas[2];
						
						csvArray.Add(dialog);
					}
					else if (targetType == typeof(CsvLevel))
					{
		                CsvLevel level = new CsvLevel();
						level.level = splitAtCommas[0];
						level.xp = splitAtCommas[1];
						level.flavor_text = splitAtCommas[2];
						level.base_health = splitAtCommas[3];
						level.calculator_numerals = splitAtCommas[4];
						level.calculord_numerals = splitAtCommas[5];
						level.hand_cards = splitAtCommas[6];
						level.mult_FANCYBOT = splitAtCommas[7];
						level.mult_STARDOG = splitAtCommas[8];
						level.mult_CPL_KRAK = splitAtCommas[9];
						level.mult_CYTOSINOR = splitAtCommas[10];
						level.mult_SGT_BLOK = splitAtCommas[11];
						level.mult_COSBLAST = splitAtCommas[12];
						level.mult_URACILLON = splitAtCommas[13];
						level.mult_HATE_BIT = splitAtCommas[14];
						level.mult_SHADOW_NERD = splitAtCommas[15];
						
		                csvArray.Add(level);
					}
					else if (targetType == typeof(CsvNumber))
					{
			            CsvNumber number = new CsvNumber();
						number.number = splitAtCommas[0];
						number.commander = splitAtCommas[1];
						number.rarity = splitAtCommas[2];

			            csvArray.Add(number);
					}
					else if (targetType == typeof(CsvScoring))
					{
						CsvScoring scoring = new CsvScoring();
						scoring.event_name = splitAtCommas[0];
						scoring.amount = splitAtCommas[1];
						
						csvArray.Add(scoring);
					}
					else if (targetType == typeof(CsvTactic))
					{
						CsvTactic tactic = new CsvTactic();
						tactic.name = splitAtCommas[0];
						tactic.small_card = splitAtCommas[1];
						tactic.big_card = splitAtCommas[2];
						
						csvArray.Add(tactic);
					}
					else
					{
						Debug.LogWarning("unrecognized object format");
					}
				}
            }
        }
		
		return csvArray;
    }


}

/*
 * A Csv row of three strings: timestamp, level and message.
 */
using UnityEngine;

public class CsvLog : Csv
{
    public CsvLog()
    {
	}
	
	public string timestamp;
	public string level;
	public string message;
}

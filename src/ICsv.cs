/// <summary>
/// Marker for a row of any data table, so rows of every table fit in one List&lt;ICsv&gt;.
/// </summary>
public interface ICsv
{
}

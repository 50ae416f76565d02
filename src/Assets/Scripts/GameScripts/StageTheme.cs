/// <summary>
/// Pairs a theme identifier with a total count, both freely settable.
/// </summary>
public struct StageTheme
{
    public int THEME_ID { get; set; }
    public int TOTAL_NUMBER { get; set; }
}

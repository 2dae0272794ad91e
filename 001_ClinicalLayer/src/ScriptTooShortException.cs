/// <summary>
/// Thrown when a boot script has fewer lines than a boot needs.
/// </summary>
public class ScriptTooShortException : System.Exception
{
    public ScriptTooShortException() : base("Boot script too short") { }
}

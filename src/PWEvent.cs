/// <summary>
/// Carries a method name, a success flag and two untyped parameters.
/// </summary>
public class PWEvent
{
    public string method;
    public bool success;

    public object param1;
    public object param2;
}

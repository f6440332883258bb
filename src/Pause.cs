/// <summary>
/// A shared flag; starting a flight clears it, as the tests check.
/// </summary>
public static class Pause
{
    public static bool positionIsFixed;
}

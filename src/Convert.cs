/// <summary>
/// Converts nautical miles and feet to metres, and knots to metres per second.
/// </summary>
public class Convert
{
    public static float NMToM(float nm)
    {
        return nm * 1852f;
    }

    public static float FTToM(float ft)
    {
        return ft * 0.3048f;
    }

    public static float KtToMps(float kt)
    {
        return kt * 1852f / 3600f;
    }
}

/*
 * Static math helpers for the flight displays: rounding to the nearest hundred, clamping, signed
 * compass differences and great-circle distance between coordinates.
 */
using UnityEngine;

public class Helper
{
    public static int RoundToHundred(float value)
    {
        if (value > 0)
        {
            // Integer division truncates toward zero, so adding 50 first rounds halves up. 149.9
            // gives 199/100*100 = 100, and 150 gives 200. Negative values subtract 50 instead, so
            // they round symmetrically away from zero.
            return ((int)value+50)/100*100;
        }
        else if(value < 0)
        {
            return ((int)value - 50)/100*100;
        }
        else
        {
            return 0;
        }
    }

    public float PitchToX(float pitch)
    {
        return (pitch*45)/10 + 10;
    }

    public static float LimitToRange(float value, float inclusiveMinimum, float inclusiveMaximum)
    {
        if (value < inclusiveMinimum) { return inclusiveMinimum; }
        if (value > inclusiveMaximum) { return inclusiveMaximum; }
        return value;
    } 

    public static float DiffCompass(float firstDirection, float secondDirection)
    {
        // Gives the signed turn from secondDirection to firstDirection, in the range (-180, 180].
        // For example, 10 and 350 give -340, which becomes 20.
        float diff = firstDirection - secondDirection;

        if (diff <= -180)
        {
            return (diff+360)%360;    
        }
        else if (diff > 180)
        {
            return (diff-360)%360;
        }
        else
        {
            return diff;
        }

    }

    public static float DistanceBtwCoords(float lat1, float lon1, float lat2, float lon2, char unit = 'K')
    {
        float rlat1 = Mathf.PI * lat1 / 180;
        float rlat2 = Mathf.PI * lat2 / 180;

        float radlon = (lon1 - lon2);

        float t_rad = Mathf.PI * radlon / 180;

        float distance = Mathf.Sin(rlat1) * Mathf.Sin(rlat2) + Mathf.Cos(rlat1) * Mathf.Cos(rlat2) * Mathf.Cos(t_rad);

        // Spherical law of cosines. The clamp stops rounding error from pushing the value outside
        // the domain of Acos.
        distance = Mathf.Acos(Mathf.Clamp(distance, -1f, 1f));
        distance = distance * 180 / Mathf.PI;
        // One degree of arc is 60 nautical miles, and 1.1515 converts nautical miles to statute
        // miles. The switch then scales to the requested unit.
        distance = distance * 60 * 1.1515f;

        switch (unit)
        {
            case 'K': //Kilometers -> default
                return (distance * 1.609344f);
            case 'N': //Nautical Miles 
                return (distance * 0.8684f);
            case 'M': //Miles
                return distance;
            default:
                return distance;
        }
    }
}

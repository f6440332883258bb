/*
 * Checks the helpers against worked values: compass differences, rounding, clamping, a pitch
 * scaling and distances between coordinates. The attribute below turns off parallel runs for all
 * test classes in the assembly.
 */
using Xunit;

// The scripts keep their state in statics, as in Unity: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HelperTests
{
    [Fact]
    public void DiffCompassTakesTheShortWayAcrossNorth()
    {
        // DiffCompass(a, b) is a - b brought into (-180, 180]. So 10 - 350 = -340 becomes 20, and
        // a half turn gives +180 either way.
        Assert.Equal(20, Helper.DiffCompass(10, 350));
        Assert.Equal(-20, Helper.DiffCompass(350, 10));
        Assert.Equal(180, Helper.DiffCompass(180, 0));
        Assert.Equal(180, Helper.DiffCompass(0, 180));
        Assert.Equal(-30, Helper.DiffCompass(60, 90));
    }

    [Fact]
    public void RoundToHundredRoundsHalfAwayFromZero()
    {
        Assert.Equal(100, Helper.RoundToHundred(149));
        Assert.Equal(200, Helper.RoundToHundred(150));
        Assert.Equal(-100, Helper.RoundToHundred(-149));
        Assert.Equal(-200, Helper.RoundToHundred(-150));
        Assert.Equal(0, Helper.RoundToHundred(0));
    }

    [Fact]
    public void LimitToRangeKeepsTheValueInside()
    {
        Assert.Equal(2, Helper.LimitToRange(1, 2, 5));
        Assert.Equal(3, Helper.LimitToRange(3, 2, 5));
        Assert.Equal(5, Helper.LimitToRange(9, 2, 5));
    }

    [Fact]
    public void PitchToXScalesThePitch()
    {
        Assert.Equal(19, new Helper().PitchToX(2));
        Assert.Equal(1, new Helper().PitchToX(-2));
    }

    [Fact]
    public void DistanceBtwCoordsOfOneDegreeOfLatitude()
    {
        // One degree of latitude in km, nautical miles (N) and statute miles (M); precision 1
        // compares to one decimal place.
        Assert.Equal(111.19, Helper.DistanceBtwCoords(50, 8, 51, 8), 1);
        Assert.Equal(60.0, Helper.DistanceBtwCoords(50, 8, 51, 8, 'N'), 1);
        Assert.Equal(69.09, Helper.DistanceBtwCoords(50, 8, 51, 8, 'M'), 1);
    }
}

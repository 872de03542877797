using Alrevex.Import.Aaf;

namespace Alrevex.Import.Tests;

public class AafWaardenTests
{
    [Fact]
    public void DatumEnCoordinaatWordenGelezen()
    {
        Assert.True(AafWaarden.ProbeerDatum("15.3.1970", out var datum));
        Assert.Equal(new DateTime(1970, 3, 15), datum);
        Assert.False(AafWaarden.ProbeerDatum("31.2.1970", out _));

        Assert.True(AafWaarden.ProbeerCoordinaat("52n22", 'n', 's', 90, out var breedte));
        Assert.Equal(52 + 22 / 60.0, breedte, 6);
        Assert.True(AafWaarden.ProbeerCoordinaat("4w54", 'e', 'w', 180, out var lengte));
        Assert.Equal(-(4 + 54 / 60.0), lengte, 6);
        Assert.False(AafWaarden.ProbeerCoordinaat("95n00", 'n', 's', 90, out _));
    }
}

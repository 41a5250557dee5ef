/*
 * Checks that colour schemes are found by name with the factory scheme as fallback, and that a
 * custom scheme takes over only colours given as valid hex values.
 */
using FlightHelper.Core.Darstellung;

namespace FlightHelper.Tests;

public class FarbschemataTests
{
    [Fact]
    public void FindsASchemeByNameAndFallsBackToTheFactoryColours()
    {
        Assert.Equal("#05070A", Farbschemata.MitNamen("Glascockpit").Grund);
        Assert.Same(Farbschemata.Werk, Farbschemata.MitNamen("gibt es nicht"));
    }

    [Fact]
    public void OverlaysOnlyValidCustomColours()
    {
        // "rot" is not a hex colour and null gives no colour, so those two keep the factory
        // values.
        var eigen = Farbschemata.EigenVorlage.Mit("#112233", "rot", null);

        Assert.Equal(("#112233", Farbschemata.Werk.Linie, Farbschemata.Werk.Signal), (eigen.Grund, eigen.Linie, eigen.Signal));
        Assert.Equal("Eigene Farben", eigen.Name);
    }
}

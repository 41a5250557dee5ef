namespace FlightHelper.Core.Nav;

/// <summary>Rechnet Landekursnadeln aus dem ILS-Cockpit-Variable in die Richtung um, die der Pilot kennt.</summary>
public static class Landekurs
{
    /// <summary>Waehlt zwischen der rohen Nadel und ihrem Welt-Rueckbezug, je nachdem welcher mit der Piste uebereinstimmt.</summary>
    /// <param name="rohGrad">Der Kurs aus <c>ILS VOR ... BEARING</c>.</param>
    /// <param name="pistenrichtungWahr">Die rechtweisende Richtung der Bahn.</param>
    /// <param name="missweisungGrad">Die Missweisung am Flugzeugort.</param>
    /// <returns>Der rechtweisende Landekurs in 0..360.</returns>
    public static double Wahr(double rohGrad, double pistenrichtungWahr, double missweisungGrad)
    {
        double ungeschoben = Normalisieren(rohGrad);
        double geschoben = Normalisieren(rohGrad + missweisungGrad);

        double abweichungRoh = Math.Abs(Abweichung(ungeschoben, pistenrichtungWahr));
        double abweichungGeschoben = Math.Abs(Abweichung(geschoben, pistenrichtungWahr));

        return abweichungRoh <= abweichungGeschoben ? ungeschoben : geschoben;
    }

    /// <summary>Rechtweisender Landekurs in missweisend.</summary>
    /// <param name="wahrGrad">Rechtweisender Landekurs in Grad.</param>
    /// <param name="missweisungGrad">Missweisung am Flugzeugstandort.</param>
    /// <returns>Missweisender Landekurs in 0..360 Grad.</returns>
    public static double Missweisend(double wahrGrad, double missweisungGrad) => Normalisieren(wahrGrad - missweisungGrad);

    /// <summary>Kleinste signierte Winkelabweichung.</summary>
    /// <param name="a">Erster Winkel in Grad.</param>
    /// <param name="b">Zweiter Winkel in Grad.</param>
    /// <returns>Abweichung in -180..180 Grad.</returns>
    public static double Abweichung(double a, double b)
    {
        return Normalisieren(a - b + 180.0) - 180.0;
    }

    /// <summary>Winkel in den Bereich 0..360 Grad bringen.</summary>
    /// <param name="grad">Ein beliebiger Winkel in Grad.</param>
    /// <returns>Der Winkel in 0..360 Grad.</returns>
    public static double Normalisieren(double grad)
    {
        double r = grad % 360.0;
        return r < 0 ? r + 360.0 : r;
    }
}

/*
 * Splits a wind into headwind or tailwind and crosswind relative to a runway, and formats the
 * result as a short German text.
 */
namespace FlightHelper.Core.Nav;

public readonly record struct WindComponents(double HeadwindKnots, double CrosswindKnots, bool FromLeft)
{
    public static WindComponents Calculate(double runwayHeadingTrue, double windFromDirectionTrue, double windSpeedKnots)
    {
        // This normalizes the angle into -180 to 180: wind from 300 on heading 270 gives 30, so 20
        // kt makes about 17.3 kt headwind and 10 kt crosswind from the right.
        var angle = (windFromDirectionTrue - runwayHeadingTrue + 540) % 360 - 180;
        var radians = angle * Math.PI / 180;
        var headwind = windSpeedKnots * Math.Cos(radians);
        var crosswind = windSpeedKnots * Math.Sin(radians);
        return new WindComponents(headwind, Math.Abs(crosswind), crosswind < 0);
    }

    public string Describe()
    {
        // Values under half a knot count as none, and a negative headwind is shown as tailwind.
        var head = Math.Abs(HeadwindKnots) < 0.5
            ? "kein Längswind"
            : $"{Math.Abs(HeadwindKnots):0} kt {(HeadwindKnots >= 0 ? "Gegenwind" : "Rückenwind")}";
        var cross = CrosswindKnots < 0.5
            ? "kein Seitenwind"
            : $"{CrosswindKnots:0} kt von {(FromLeft ? "links" : "rechts")}";
        return $"{head} · {cross}";
    }
}

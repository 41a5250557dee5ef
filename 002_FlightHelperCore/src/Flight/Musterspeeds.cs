/*
 * The type speeds of an aircraft in knots, as Musterspeedrechner derives them; 0 means unknown.
 */
namespace FlightHelper.Core.Flight;

/// <summary>Die Geschwindigkeiten eines Musters in Knoten; 0 heißt unbekannt.</summary>
public sealed record Musterspeeds(int Abheben, int Steigen, int Anflug, int Reise, int UeberziehenLandung, int UeberziehenSauber);

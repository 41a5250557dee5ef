/*
 * Carries one aircraft-state sample as raw bytes from SimConnect: seven 256-byte ANSI strings
 * followed by 56 doubles, 2240 bytes in all. The marshaller copies by position, not by name.
 * Adding, removing or reordering a field here without the same change to the registration list
 * shifts every later value. Flags, enums and counts also arrive as doubles.
 */
using System.Runtime.InteropServices;

namespace FlightHelper.Sim;

/// <summary>
/// Der Block für den Flugzeugzustand, in der Reihenfolge von <see cref="SimVarLayout.Register"/>.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
struct SimVarBlock
{
    /// <summary>
    /// The 256-byte size matches the STRING256 type chosen for variables registered without a unit.
    /// The seven strings take 1792 bytes, which is where EngineType starts.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string Title;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string AtcId;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string AtcModel;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string Category;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string GpsWpNextId;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string Com1Ident;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string Com1Type;
    public double EngineType;
    public double EngineCount;
    public double AltitudeIndicated;
    public double AltitudeAgl;
    public double AirspeedIndicated;
    public double GroundSpeed;
    public double VerticalSpeed;
    public double HeadingMagnetic;
    public double Latitude;
    public double Longitude;
    /// <summary>
    /// Bool variables such as OnGround arrive as 0 or 1 stored in a double.
    /// </summary>
    public double OnGround;
    public double EngineCombustion;
    public double EngineRpm;
    public double FuelTotalGallons;
    public double FuelFlowGph;
    public double FlapsHandleIndex;
    public double FlapsNumHandlePositions;
    public double GearPercent;
    public double ParkingBrake;
    public double ElevatorTrimDegrees;
    public double AutopilotMaster;
    public double AutopilotAltitude;
    public double AutopilotHeading;
    public double StallWarning;
    public double OverspeedWarning;
    public double WindSpeed;
    public double WindDirection;
    public double AmbientTemperature;
    public double MasterBattery;
    public double AvionicsMaster;
    public double BeaconLight;
    public double LandingLight;
    public double TaxiLight;
    public double NavLight;
    public double StrobeLight;
    public double PitotHeat;
    public double MixturePercent;
    public double ThrottlePercent;
    public double GpsIsActiveFlightPlan;
    /// <summary>
    /// Distance and cross-track values are in meters and ETE values in seconds, as set by the
    /// registered units.
    /// </summary>
    public double GpsWpDistanceMeters;
    public double GpsWpEteSeconds;
    public double GpsEteSeconds;
    public double GpsWpDesiredTrackDegrees;
    public double GpsWpBearingDegrees;
    public double GpsGroundTrackDegrees;
    public double GpsWpCrossTrackMeters;
    public double GpsWpIndex;
    public double GpsWpCount;
    public double SeaLevelPressureHpa;
    public double KohlsmanMb;
    public double KohlsmanHg;
    /// <summary>
    /// COM frequencies keep their BCD16 encoding and the transponder keeps its BCO16 encoding, so
    /// these are not MHz values or decimal codes.
    /// </summary>
    public double Com1ActiveBcd;
    public double Com1StandbyBcd;
    public double Com2ActiveBcd;
    public double Com2StandbyBcd;
    public double TransponderBco;
}

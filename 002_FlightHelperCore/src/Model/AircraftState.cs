/*
 * Holds one immutable snapshot of an aircraft's flight, engine, systems, radio, navigation,
 * weather and airframe readings as init-only properties, so a reading cannot change after it is
 * built. Being a record, it gets value equality over every stored property, and changes are made
 * by copying with a with-expression. Stored values are kept exactly as supplied, while the
 * altimeter error and true heading are computed on each read from other properties.
 */
using System;

namespace FlightHelper.Core.Model;

/// <summary>
/// Equality and hashing cover only properties with backing storage, so the computed altimeter and
/// true-heading members never affect whether two snapshots compare equal.
/// </summary>
public sealed record AircraftState
{
    /// <summary>
    /// Evaluated once, when the instance is created, using the local clock offset; a with-copy
    /// keeps the source's Timestamp unless it is set again. Because Timestamp takes part in
    /// equality, two snapshots with identical readings taken at different times compare unequal.
    /// </summary>
    public DateTimeOffset Timestamp { get; init; } = DateTimeOffset.Now;
    /// <summary>
    /// String properties start as empty rather than null, so callers can read them without a null
    /// check unless an initializer explicitly assigns null.
    /// </summary>
    public string Title { get; init; } = string.Empty;
    public string Registration { get; init; } = string.Empty;
    public string AtcModel { get; init; } = string.Empty;

    public bool OnGround { get; init; }
    public double AltitudeIndicatedFeet { get; init; }
    public double AltitudeAglFeet { get; init; }
    public double AirspeedIndicatedKnots { get; init; }
    public double GroundSpeedKnots { get; init; }
    public double VerticalSpeedFpm { get; init; }
    public double HeadingMagneticDegrees { get; init; }
    public double LatitudeDegrees { get; init; }
    public double LongitudeDegrees { get; init; }

    public bool EngineRunning { get; init; }
    public double EngineRpm { get; init; }
    public double TurbineN1Percent { get; init; }
    public double ManifoldPressureInHg { get; init; }
    public double FuelTotalGallons { get; init; }
    public double FuelFlowGph { get; init; }
    public double FuelCapacityGallons { get; init; }
    public int FlapsHandleIndex { get; init; }
    public int FlapsNumHandlePositions { get; init; }
    public double GearPositionPercent { get; init; }
    public bool ParkingBrakeOn { get; init; }
    public double ElevatorTrimDegrees { get; init; }

    public bool MasterBatteryOn { get; init; }
    public bool AvionicsMasterOn { get; init; }
    public bool BeaconLightOn { get; init; }
    public bool LandingLightOn { get; init; }
    public bool TaxiLightOn { get; init; }
    public bool NavLightOn { get; init; }
    public bool StrobeLightOn { get; init; }
    public bool PitotHeatOn { get; init; }
    public double MixturePercent { get; init; }
    public double ThrottlePercent { get; init; }

    public bool AutopilotMaster { get; init; }
    public double AutopilotAltitudeTargetFeet { get; init; }
    public double AutopilotHeadingTargetDegrees { get; init; }
    public bool HasActiveFlightPlan { get; init; }
    public string NextWaypointId { get; init; } = string.Empty;
    public double NextWaypointDistanceNm { get; init; }
    /// <summary>
    /// Unset TimeSpan values stay at TimeSpan.Zero, which cannot be told apart from a real zero
    /// estimate.
    /// </summary>
    public TimeSpan NextWaypointEte { get; init; }
    public TimeSpan DestinationEte { get; init; }
    public double DesiredTrackDegrees { get; init; }
    public double WaypointBearingDegrees { get; init; }
    public double GroundTrackDegrees { get; init; }
    public double CrossTrackNm { get; init; }
    public int WaypointIndex { get; init; }
    public int WaypointCount { get; init; }
    public bool StallWarning { get; init; }
    public bool OverspeedWarning { get; init; }

    public double WindSpeedKnots { get; init; }
    public double WindDirectionDegrees { get; init; }
    public double OutsideTemperatureCelsius { get; init; }
    public double SeaLevelPressureHpa { get; init; }
    public double AltimeterSettingHpa { get; init; }
    public double AltimeterSettingInHg { get; init; }
    /// <summary>
    /// Positive when the set altimeter is above sea-level pressure, for example 1020 set against
    /// 1013 gives 7 hPa.
    /// </summary>
    public double AltimeterErrorHpa => AltimeterSettingHpa - SeaLevelPressureHpa;
    /// <summary>
    /// Scales the hPa error at 27 feet per hPa, so the 7 hPa example gives 189 feet, and a negative
    /// error gives negative feet.
    /// </summary>
    public double AltimeterErrorFeet => AltimeterErrorHpa * 27.0;
    public double Com1ActiveMhz { get; init; }
    public double Com1StandbyMhz { get; init; }
    public double Com2ActiveMhz { get; init; }
    public double Com2StandbyMhz { get; init; }
    public string Com1Ident { get; init; } = string.Empty;
    public string Com1Type { get; init; } = string.Empty;
    public string TransponderCode { get; init; } = string.Empty;
    public double Nav1ActiveMhz { get; init; }
    public double Nav1StandbyMhz { get; init; }
    public double Nav2ActiveMhz { get; init; }
    public bool Nav1HasSignal { get; init; }
    public bool Nav1HasLocalizer { get; init; }
    public bool Nav1HasGlideSlope { get; init; }
    public double Nav1Cdi { get; init; }
    public double Nav1Gsi { get; init; }
    public double BrakeLeftPercent { get; init; }
    public double BrakeRightPercent { get; init; }
    public double SpoilersPercent { get; init; }
    public double PropellerPercent { get; init; }
    public bool FuelPumpOn { get; init; }

    public string Category { get; init; } = string.Empty;
    public int EngineType { get; init; }
    public int EngineCount { get; init; }
    public double StallSpeedLandingKnots { get; init; }
    public double StallSpeedCleanKnots { get; init; }
    public double DesignCruiseSpeedKnots { get; init; }
    public double DesignTakeoffSpeedKnots { get; init; }
    public double DesignClimbSpeedKnots { get; init; }
    public double MaxEngineRpm { get; init; }
    public double TotalWeightPounds { get; init; }
    public double MaxGrossWeightPounds { get; init; }

    public bool InCloud { get; init; }
    public int PrecipitationState { get; init; }
    public double StructuralIcePercent { get; init; }
    public double AileronTrimPercent { get; init; }
    public double RudderTrimPercent { get; init; }
    public double ElevatorTrimUpLimitDegrees { get; init; }
    public double ElevatorTrimDownLimitDegrees { get; init; }
    public double MagneticVariationDegrees { get; init; }
    /// <summary>
    /// Adds variation to magnetic heading, and the added 360 keeps a negative sum non-negative
    /// before the remainder, since C# % keeps the dividend's sign. For example, 350 plus 15 gives
    /// 725 % 360 = 5, and 10 plus -20 gives 350.
    /// </summary>
    public double HeadingTrueDegrees => (HeadingMagneticDegrees + MagneticVariationDegrees + 360.0) % 360.0;
}

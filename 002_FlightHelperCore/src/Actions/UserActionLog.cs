namespace FlightHelper.Core.Actions;

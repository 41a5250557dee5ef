using FlightHelper.Core.Model;

namespace FlightHelper.Core.Flight;

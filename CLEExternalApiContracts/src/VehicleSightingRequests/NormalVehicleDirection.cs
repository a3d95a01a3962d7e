/*
 * Usual travel direction for a Lane, adding both to towards and away.
 */
using System.Xml.Serialization;

#pragma warning disable CS1591

namespace CLE.External.Api.Contracts.VehicleSightingRequests {
    public enum NormalVehicleDirection {

        towards,

        away,

        both,
    }
}

/*
 * Defines the reply sent back for a sighting, along with the camera, diagnostic and config-request
 * shapes used inside the request root type. VehicleSightingResponse wraps optional notes, errors
 * and identifiers around a Vehicle record and an Owner record, and Owner holds two Address values,
 * so one reply is a tree of response, vehicle, owner and addresses. The response's own members are
 * written with no namespace, while the fields inside Vehicle, Owner and Address use those types'
 * shared namespace, so a reader must match both. AnprDiagnostic, Camera and ConfigRequest use the
 * camera-schema namespace and are matched by their contract names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Errors = CLE.External.Api.Contracts.CommonTypes.Errors;
using Notes = CLE.External.Api.Contracts.CommonTypes.Notes;

namespace CLE.External.Api.Contracts
{
	/// <summary>
	/// Every member here is omitted when null, so a reply with only Errors set serializes to just
	/// that element. The Order values fix the sequence Notes, SpeedClass, Vehicle, Owner, ID,
	/// Errors, InstanceID that readers expect.
	/// </summary>
	[DataContract(Name = "VehicleSightingResponse", Namespace = "")]
	public class VehicleSightingResponse
	{
		[DataMember(EmitDefaultValue = false, Order = 0)]
		public Notes Notes { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 1)]
		public string SpeedClass { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public VehicleSightingResponses.Vehicle Vehicle { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 3)]
		public VehicleSightingResponses.Owner Owner { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 4)]
		public string ID { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 5)]
		public Errors Errors { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 6)]
		public string InstanceID { get; set; }
	}
}

namespace CLE.External.Api.Contracts.VehicleSightingResponses
{
	/// <summary>
	/// All address fields are optional and omitted when null, so an address with only Address1 and
	/// PostalCode set is written as just those two elements, in that order.
	/// </summary>
	[DataContract(Namespace = "http://www.zaltevogroup.com/CLE/2015/12")]
	public class Address
	{
		[DataMember(EmitDefaultValue = false, IsRequired = false, Order = 0)]
		public string Address1 { get; set; }

		[DataMember(EmitDefaultValue = false, IsRequired = false, Order = 1)]
		public string Address2 { get; set; }

		[DataMember(EmitDefaultValue = false, IsRequired = false, Order = 2)]
		public string Address3 { get; set; }

		[DataMember(EmitDefaultValue = false, IsRequired = false, Order = 3)]
		public string Address4 { get; set; }

		[DataMember(EmitDefaultValue = false, IsRequired = false, Order = 4)]
		public string Address5 { get; set; }

		[DataMember(EmitDefaultValue = false, IsRequired = false, Order = 5)]
		public string PostalCode { get; set; }

		[DataMember(EmitDefaultValue = false, IsRequired = false, Order = 6)]
		public string PostalCodeDescription { get; set; }
	}

	/// <summary>
	/// Unlike Address, Owner's members keep the default EmitDefaultValue, so every field is always
	/// written. A null string or null address appears as an empty element marked nil rather than
	/// disappearing, and the element count stays fixed at 28.
	/// </summary>
	[DataContract(Namespace = "http://www.zaltevogroup.com/CLE/2015/12")]
	public class Owner
	{
		/// <summary>
		/// Most descriptive fields come as a text and Code pair, such as OwnershipType with
		/// OwnershipTypeCode; the type keeps no link between the two, so each is set independently.
		/// </summary>
		[DataMember(Order = 0)]
		public string PersonNumber { get; set; }

		[DataMember(Order = 1)]
		public string OwnershipType { get; set; }

		[DataMember(Order = 2)]
		public string OwnershipTypeCode { get; set; }

		[DataMember(Order = 3)]
		public string OwnershipStatus { get; set; }

		[DataMember(Order = 4)]
		public string OwnershipStatusCode { get; set; }

		/// <summary>
		/// A null start date is written as a nil element, while a set value carries its
		/// DateTimeKind, so a Utc value and a Local value with the same clock time serialize
		/// differently.
		/// </summary>
		[DataMember(Order = 5)]
		public DateTime? OwnershipStartDate { get; set; }

		[DataMember(Order = 6)]
		public string NatureOfOwnership { get; set; }

		[DataMember(Order = 7)]
		public string NatureOfOwnershipCode { get; set; }

		[DataMember(Order = 8)]
		public string VehicleUsage { get; set; }

		[DataMember(Order = 9)]
		public string VehicleUsageCode { get; set; }

		[DataMember(Order = 10)]
		public string EconomicSector { get; set; }

		[DataMember(Order = 11)]
		public string EconomicSectorCode { get; set; }

		[DataMember(Order = 12)]
		public string NatureOfPerson { get; set; }

		[DataMember(Order = 13)]
		public string NatureOfPersonCode { get; set; }

		[DataMember(Order = 14)]
		public string Nationality { get; set; }

		[DataMember(Order = 15)]
		public string NationalityCode { get; set; }

		/// <summary>
		/// PostalAddress and StreetAddress are separate Address instances; a null one is written as
		/// a nil element, while a set one writes only its non-null fields under Address's own rule.
		/// </summary>
		[DataMember(Order = 16)]
		public Address PostalAddress { get; set; }

		[DataMember(Order = 17)]
		public Address StreetAddress { get; set; }

		[DataMember(Order = 18)]
		public string DcceAddress { get; set; }

		[DataMember(Order = 19)]
		public string BusinessOrSurname { get; set; }

		[DataMember(Order = 20)]
		public string Initials { get; set; }

		[DataMember(Order = 21)]
		public string IdDocumentType { get; set; }

		[DataMember(Order = 22)]
		public string IdDocumentTypeCode { get; set; }

		[DataMember(Order = 23)]
		public string IdDocumentNumber { get; set; }

		[DataMember(Order = 24)]
		public string AreaAuthority { get; set; }

		[DataMember(Order = 25)]
		public string AreaAuthorityCode { get; set; }

		[DataMember(Order = 26)]
		public string AreaUserGroup { get; set; }

		[DataMember(Order = 27)]
		public string AreaUserGroupCode { get; set; }
	}

	/// <summary>
	/// Like Owner, Vehicle writes all 70 members in Order 0 to 69 whether set or not, so a vehicle
	/// with only VehicleRegisterNumber filled still produces 69 nil elements after it.
	/// </summary>
	[DataContract(Namespace = "http://www.zaltevogroup.com/CLE/2015/12")]
	public class Vehicle
	{
		[DataMember(Order = 0)]
		public string VehicleRegisterNumber { get; set; }

		[DataMember(Order = 1)]
		public string LicenceNumber { get; set; }

		[DataMember(Order = 2)]
		public string PreviousLicenceNumber { get; set; }

		[DataMember(Order = 3)]
		public string PrePreviousLicenceNumber { get; set; }

		[DataMember(Order = 4)]
		public string VinOrChassis { get; set; }

		[DataMember(Order = 5)]
		public string EngineNumber { get; set; }

		[DataMember(Order = 6)]
		public string SapMark { get; set; }

		[DataMember(Order = 7)]
		public string SapMarkCode { get; set; }

		[DataMember(Order = 8)]
		public DateTime? LicenceChangeDate { get; set; }

		[DataMember(Order = 9)]
		public DateTime? LicenceLiabilityDate { get; set; }

		[DataMember(Order = 10)]
		public DateTime? LicenceExpiryDate { get; set; }

		[DataMember(Order = 11)]
		public string RegAuthorityOfLicensing { get; set; }

		[DataMember(Order = 12)]
		public string RegAuthorityOfLicensingCode { get; set; }

		[DataMember(Order = 13)]
		public string RegAuthorityOfRegistration { get; set; }

		[DataMember(Order = 14)]
		public string RegAuthorityOfRegistrationCode { get; set; }

		[DataMember(Order = 15)]
		public string ModelName { get; set; }

		[DataMember(Order = 16)]
		public string ModelNameCode { get; set; }

		[DataMember(Order = 17)]
		public string Category { get; set; }

		[DataMember(Order = 18)]
		public string CategoryCode { get; set; }

		[DataMember(Order = 19)]
		public string Driven { get; set; }

		[DataMember(Order = 20)]
		public string DrivenCode { get; set; }

		[DataMember(Order = 21)]
		public string Description { get; set; }

		[DataMember(Order = 22)]
		public string DescriptionCode { get; set; }

		[DataMember(Order = 23)]
		public string Make { get; set; }

		[DataMember(Order = 24)]
		public string MakeCode { get; set; }

		[DataMember(Order = 25)]
		public string MainColour { get; set; }

		[DataMember(Order = 26)]
		public string MainColourCode { get; set; }

		/// <summary>
		/// Weights, displacement, power and seat capacities are nullable integers, so an unknown
		/// value is written as nil and stays distinct from a real zero.
		/// </summary>
		[DataMember(Order = 27)]
		public int? GVM { get; set; }

		[DataMember(Order = 28)]
		public int? EngineDisplacement { get; set; }

		[DataMember(Order = 29)]
		public int? Tare { get; set; }

		[DataMember(Order = 30)]
		public string FuelType { get; set; }

		[DataMember(Order = 31)]
		public string FuelTypeCode { get; set; }

		[DataMember(Order = 32)]
		public int? NetPower { get; set; }

		[DataMember(Order = 33)]
		public DateTime? RegistrationDate { get; set; }

		[DataMember(Order = 34)]
		public string RegistrationQualifier { get; set; }

		[DataMember(Order = 35)]
		public string RegistrationQualifierCode { get; set; }

		[DataMember(Order = 36)]
		public DateTime? RegistrationQualifierDate { get; set; }

		[DataMember(Order = 37)]
		public string RoadworthyStatus { get; set; }

		[DataMember(Order = 38)]
		public string RoadworthyStatusCode { get; set; }

		[DataMember(Order = 39)]
		public string VehicleState { get; set; }

		[DataMember(Order = 40)]
		public string VehicleStateCode { get; set; }

		[DataMember(Order = 41)]
		public DateTime? VehicleStateDate { get; set; }

		[DataMember(Order = 42)]
		public string DataOwner { get; set; }

		[DataMember(Order = 43)]
		public string DataOwnerCode { get; set; }

		[DataMember(Order = 44)]
		public DateTime? Timestamp { get; set; }

		[DataMember(Order = 45)]
		public string Transmission { get; set; }

		[DataMember(Order = 46)]
		public string TransmissionCode { get; set; }

		[DataMember(Order = 47)]
		public string GearboxNumber { get; set; }

		[DataMember(Order = 48)]
		public string DifferentialNumber { get; set; }

		[DataMember(Order = 49)]
		public string UnitNumber { get; set; }

		[DataMember(Order = 50)]
		public DateTime? FirstLicensingDate { get; set; }

		[DataMember(Order = 51)]
		public string CountryOfExport { get; set; }

		[DataMember(Order = 52)]
		public string CountryOfExportCode { get; set; }

		[DataMember(Order = 53)]
		public string LifeStatus { get; set; }

		[DataMember(Order = 54)]
		public string LifeStatusCode { get; set; }

		[DataMember(Order = 55)]
		public string ModelNumber { get; set; }

		/// <summary>
		/// The reasons and their codes are two separate lists. A null list is written as nil and an
		/// empty list as an empty element, and nothing in the type keeps the two lists the same
		/// length.
		/// </summary>
		[DataMember(Order = 56)]
		public List<string> SapClearanceReasons { get; set; }

		[DataMember(Order = 57)]
		public List<string> SapClearanceReasonCodes { get; set; }

		[DataMember(Order = 58)]
		public DateTime? RoadworthyTestDate { get; set; }

		[DataMember(Order = 59)]
		public string SapClearanceStatus { get; set; }

		[DataMember(Order = 60)]
		public string SapClearanceStatusCode { get; set; }

		[DataMember(Order = 61)]
		public DateTime? SapClearanceDate { get; set; }

		[DataMember(Order = 62)]
		public DateTime? SapMarkDate { get; set; }

		[DataMember(Order = 63)]
		public string LicenseCertificateNumber { get; set; }

		[DataMember(Order = 64)]
		public string MicrodotUserGroup { get; set; }

		[DataMember(Order = 65)]
		public string MicrodotUserGroupCode { get; set; }

		[DataMember(Order = 66)]
		public string MicrodotPin { get; set; }

		[DataMember(Order = 67)]
		public DateTime? MicrodotAppliedDate { get; set; }

		[DataMember(Order = 68)]
		public int? CapacitySitting { get; set; }

		[DataMember(Order = 69)]
		public int? CapacityStanding { get; set; }
	}
}

namespace CLE.External.Api.Contracts.VehicleSightingRequests
{
	/// <summary>
	/// Nullable members let a camera send only the figures it has. Each null value is omitted,
	/// while a zero is still written, because the default of a nullable is null rather than 0.
	/// </summary>
	[DataContract(Name = "ANPRDiagnostic", Namespace = "http://utmc.uk.com/anpr/schema_1-2")]
	public class AnprDiagnostic
	{
		[DataMember(EmitDefaultValue = false, Order = 1)]
		public DateTime? TimeStamp { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public DiagnosticType? DiagnosticType { get; set; }

		/// <summary>
		/// The unsigned fields reject negative text on reading, so a MeanVelocity of -5 fails
		/// deserialization, whereas the signed angle, offset and gain fields accept values such as
		/// -12.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 3)]
		public uint? LaneID { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 4)]
		public uint? MeanVRNConfidence { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 5)]
		public uint? MeanTagConfidence { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 6)]
		public uint? MeanPlateContrast { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 7)]
		public uint? MeanCharacterHeight { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 8)]
		public int? MeanHorizontalAngle { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 9)]
		public int? MeanVerticalAngle { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 10)]
		public int? MeanTrajectoryOffset { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 11)]
		public uint? MeanTrajectoryAngle { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 12)]
		public uint? MeanVelocity { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 13)]
		public uint? MeanVelocityError { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 14)]
		public uint? PlateToTriggerRatio { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 15)]
		public uint? PlatesNoCountryRatio { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 16)]
		public uint? PlatesTowardsRatio { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 17)]
		public uint? PlatesAwayRatio { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 18)]
		public uint? MeanIRLevel { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 19)]
		public uint? MeanExposure { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 20)]
		public int? MeanGain { get; set; }

		/// <summary>
		/// An XmlElement member keeps whatever XML arrives here as a raw element tree instead of
		/// mapping it to fields, so content of any shape is held without a matching contract type.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 21)]
		public System.Xml.XmlElement ManufacturerSpecific { get; set; }
	}

	/// <summary>
	/// Describes the sending device, its position and its lanes, with every member omitted when
	/// null.
	/// </summary>
	[DataContract(Name = "Camera", Namespace = "http://utmc.uk.com/anpr/schema_1-2")]
	public class Camera
	{
		/// <summary>
		/// DataContractSerializer does not run this constructor when reading, so a deserialized
		/// Camera with no LaneArray element has a null list; only instances built in code start
		/// with an empty one.
		/// </summary>
		public Camera()
		{
			LaneArray = new List<Lane>();
		}

		[DataMember(EmitDefaultValue = false, Order = 1)]
		public string HardwareUniqueID { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 2)]
		public string ShortDescription { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 3)]
		public string LongDescription { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 4)]
		public CommonTypes.XyType? XYType { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 5)]
		public float? XCoord { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 6)]
		public float? YCoord { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 7)]
		public float? Height { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 8)]
		public uint? TypeID { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 9)]
		public string SoftwareVersion { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 10)]
		public bool? MobileCamera { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 11)]
		public System.Xml.XmlElement ManufacturerSpecific { get; set; }

		/// <summary>
		/// Because the constructor sets an empty list and only null is omitted, a Camera built in
		/// code writes an empty LaneArray element even when it has no lanes.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 12)]
		[System.Xml.Serialization.XmlArrayItem("Lane", IsNullable = false)]
		public List<Lane> LaneArray { get; set; }
	}

	/// <summary>
	/// ConfigRequest has no members, so it serializes as an empty element, and any child content
	/// sent inside it is not read into properties.
	/// </summary>
	[DataContract(Name = "ConfigRequest", Namespace = "http://utmc.uk.com/anpr/schema_1-2")]
	public class ConfigRequest
	{
	}
}

/*
 * Defines the root message a roadside camera sends. It carries the camera's identity, a time and a
 * camera description, plus optional lists of plate reads, diagnostics, logs and images,
 * configuration data and extra content. DataContractSerializer writes the members in ascending
 * Order under the root element name CameraToInstation. Every member is left out when null, so a
 * message with only CameraID set produces a single child element. The XmlAttribute and
 * XmlArrayItem markers take effect only when the type goes through XmlSerializer;
 * DataContractSerializer ignores them and writes SchemaVersion as an ordinary first element.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using CLE.External.Api.Contracts.VehicleSightingRequests;

namespace CLE.External.Api.Contracts
{
	/// <summary>
	/// The KnownType entries add these contract types to the serializer's known types, which it
	/// needs when a value's runtime type differs from the declared type of the slot holding it.
	/// </summary>
	[DataContract(Name = "CameraToInstation", Namespace = "http://utmc.uk.com/anpr/schema_1-2")]
	[KnownType(typeof(VehicleSightingRequests.ConfigRequest))]
	[KnownType(typeof(VehicleSightingRequests.Configuration))]
	[KnownType(typeof(VehicleSightingRequests.Camera))]
	[KnownType(typeof(VehicleSightingRequests.Lane))]
	[KnownType(typeof(VehicleSightingRequests.Log))]
	[KnownType(typeof(CommonTypes.ImageType))]
	[KnownType(typeof(CommonTypes.ImageTypeArray))]
	[KnownType(typeof(CommonTypes.ImageFormat))]
	[KnownType(typeof(VehicleSightingRequests.Image))]
	[KnownType(typeof(VehicleSightingRequests.TamperAlarm))]
	[KnownType(typeof(VehicleSightingRequests.DiagnosticType))]
	[KnownType(typeof(VehicleSightingRequests.AnprDiagnostic))]
	[KnownType(typeof(VehicleSightingRequests.MachineDiagnostic))]
	[KnownType(typeof(VehicleSightingRequests.PlateRead))]
	[KnownType(typeof(CommonTypes.Colour))]
	[KnownType(typeof(VehicleSightingRequests.NormalVehicleDirection))]
	[KnownType(typeof(CommonTypes.XyType))]
	[KnownType(typeof(VehicleSightingRequests.ManufacturerSpecificForCameraToInstation))]
	[KnownType(typeof(VehicleSightingRequests.ManufacturerSpecificForPlateRead))]
	public class VehicleSightingRequest
	{
		[DataMember(EmitDefaultValue = false, Order = 0)]
		[XmlAttribute]
		public string SchemaVersion { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 1)]
		public string CameraID { get; set; }

		/// <summary>
		/// With EmitDefaultValue off, a null TimeStamp is left out entirely rather than written as
		/// nil, so a reader must treat a missing element as no time.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 2)]
		public DateTime? TimeStamp { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 3)]
		public Camera Camera { get; set; }

		/// <summary>
		/// Each list is omitted only when null; an empty list is still written as an empty element,
		/// and on reading a missing element leaves the property null rather than an empty list.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 4)]
		[XmlArrayItem("PlateRead", IsNullable = false)]
		public List<PlateRead> PlateReadArray { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 5)]
		[XmlArrayItem("ANPRDiagnostic", IsNullable = false)]
		public List<AnprDiagnostic> ANPRDiagnosticArray { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 6)]
		[XmlArrayItem("MachineDiagnostic", IsNullable = false)]
		public List<MachineDiagnostic> MachineDiagnosticArray { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 7)]
		[XmlArrayItem("Log", IsNullable = false)]
		public List<Log> LogArray { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 8)]
		[XmlArrayItem("Image", IsNullable = false)]
		public List<Image> ImageArray { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 9)]
		public Configuration Configuration { get; set; }

		[DataMember(EmitDefaultValue = false, Order = 10)]
		public ConfigRequest ConfigRequest { get; set; }

		[DataMember(EmitDefaultValue = false, Name = "ManufacturerSpecific", Order = 11)]
		public ManufacturerSpecificForCameraToInstation ManufacturerSpecific { get; set; }

		public virtual ExtensionDataObject ExtensionData { get; set; }
	}
}

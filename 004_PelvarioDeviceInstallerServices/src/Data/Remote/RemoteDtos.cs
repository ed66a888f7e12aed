/*
 * Declares the JSON shapes the app exchanges with the REST services, binding each property to a
 * camelCase JSON name through a Newtonsoft JsonProperty attribute, with nullable value types so
 * that a field the server leaves out reads as null rather than as zero or false. Every mapped
 * property uses Required.Default and NullValueHandling.Ignore. Because of that, a reply with
 * missing fields deserializes without error, and a null property is left out of outgoing JSON
 * instead of being written as null. Two types also serve app interfaces: the device search page is
 * used as an IPagedList by paged loading, and network details act as local network credentials.
 * The OCR text types nest blocks, lines and elements, and each level carries its own text and
 * confidence.
 */
namespace Pelvario.DeviceInstaller.Services.Data.Remote
{
    // The REST DTOs the client interfaces name, in the shape of their generated neighbours (Newtonsoft
    // names in camelCase). Only members the app reads or writes are declared; the others stay empty.
    // SensorRouteDto.SensorReference is the unit's mesh address, read as a DeviceIdentifier.

    public partial class AdsAccountDto
    {
        /// <summary>
        /// Nullable, so a reply without "accountId" leaves this null instead of 0.
        /// AccountsRepository maps this DTO into the stored Account through AutoMapper.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("accountId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? AccountId { get; set; }
        /// <summary>
        /// If this DTO is ever serialized, a null name is dropped from the JSON rather than written
        /// as null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("accountName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string AccountName { get; set; }
    }

    public partial class AccountDto
    {
        /// <summary>
        /// The JSON name here is "id", while AdsAccountDto uses "accountId", so a payload of one
        /// shape does not bind to the other.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? Id { get; set; }
    }

    public partial class IoTHubAssetDto
    {
        /// <summary>
        /// This type reads "name", while AssetDto reads "assetName" for what is also an asset's
        /// name, so each DTO only binds its own server's field.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("assetId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? AssetId { get; set; }
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Name { get; set; }
    }

    public partial class AssetDto
    {
        [Newtonsoft.Json.JsonProperty("assetId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? AssetId { get; set; }
        [Newtonsoft.Json.JsonProperty("assetName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string AssetName { get; set; }
        /// <summary>
        /// A plain string that links the asset to a device serial; it is null when the server sends
        /// none.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("deviceSerial", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DeviceSerial { get; set; }
    }

    public partial class AssetDtoAssetPagedListDto
    {
        /// <summary>
        /// This is null if the server omits "items", so code that enumerates it has to allow for a
        /// missing list.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("items", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<AssetDto> Items { get; set; }
    }

    public partial class AssetCreateRequest
    {
        /// <summary>
        /// This is an outgoing body, so any property left null is omitted. For example, a request
        /// with only AccountId and AssetName set serializes to just those two JSON properties.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("accountId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? AccountId { get; set; }
        /// <summary>
        /// Because this is a bool?, an explicit false is sent as false, while a null value is not
        /// sent at all and the field stays absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("active", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? Active { get; set; }
        [Newtonsoft.Json.JsonProperty("assetName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string AssetName { get; set; }
        [Newtonsoft.Json.JsonProperty("location", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Location { get; set; }
        /// <summary>
        /// Side and Location are free strings, and nothing in this type limits their values.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("side", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Side { get; set; }
        [Newtonsoft.Json.JsonProperty("deviceSerial", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DeviceSerial { get; set; }
    }

    public partial class DeviceSearchDtoPagedListDto : IPagedList<DeviceSearchDto>
    {
        /// <summary>
        /// PagedRemoteResource decides paging from the length of Items and from Total, not from
        /// this count.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("count", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? Count { get; set; }
        /// <summary>
        /// PagedRemoteResource reads Total through IPagedList. When it is null, that code uses the
        /// running skip count in its place, and a short page then ends the paging.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("total", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? Total { get; set; }
        /// <summary>
        /// PagedRemoteResource treats a null list as an empty page and drops items it has already
        /// received before saving the rest.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("items", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<DeviceSearchDto> Items { get; set; }
    }

    public partial class NetworkDetailsDto : Local.INetworkCredentials
    {
        /// <summary>
        /// Because this type implements Local.INetworkCredentials, a fetched reply can be passed
        /// directly wherever those credentials are expected.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("networkId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? NetworkId { get; set; }
        /// <summary>
        /// The join key is kept exactly as received, and it is null when absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("joinKey", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string JoinKey { get; set; }
    }

    public partial class SensorRouteDto
    {
        /// <summary>
        /// Both serials are plain strings, and each is null when the server omits it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("sensorSerial", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SensorSerial { get; set; }
        [Newtonsoft.Json.JsonProperty("deviceSerial", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DeviceSerial { get; set; }
        [Newtonsoft.Json.JsonProperty("type", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Type { get; set; }
        [Newtonsoft.Json.JsonProperty("firmwareVersion", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string FirmwareVersion { get; set; }
        [Newtonsoft.Json.JsonProperty("label", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Label { get; set; }
        /// <summary>
        /// Newtonsoft has to build a DeviceIdentifier from this JSON value, so the server's
        /// representation must fit that type; a value it cannot convert makes deserialization
        /// throw.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("sensorReference", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Core.Models.DeviceIdentifier SensorReference { get; set; }
        /// <summary>
        /// A nested object, deserialized into SensorValueDto by the same serializer.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("value", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public SensorValueDto Value { get; set; }
    }

    public partial class RecognizedTextBlockDto
    {
        /// <summary>
        /// The text of the whole block, as the server returns it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("text", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Text { get; set; }
        /// <summary>
        /// A null confidence means the server sent no score, which is different from a score of 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("confidence", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? Confidence { get; set; }
        /// <summary>
        /// Each block holds lines, and each line holds elements, so a caller can read text at
        /// whichever level of detail it needs.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("lines", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<RecognizedTextBlockLineDto> Lines { get; set; }
    }

    public partial class RecognizedTextBlockLineDto
    {
        [Newtonsoft.Json.JsonProperty("text", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Text { get; set; }
        [Newtonsoft.Json.JsonProperty("confidence", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? Confidence { get; set; }
        /// <summary>
        /// The elements of a line, each with its own text and score.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("elements", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<RecognizedTextBlockLineElementDto> Elements { get; set; }
    }

    public partial class RecognizedTextBlockLineElementDto
    {
        [Newtonsoft.Json.JsonProperty("text", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Text { get; set; }
        /// <summary>
        /// Confidence at element level; it is null when absent, as it is on blocks and lines.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("confidence", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? Confidence { get; set; }
    }

    public partial class AccountAssetRailcarDto
    {
    }

    public partial class AccountAssetRailcarDtoAccountAssetRailcarPagedListDto
    {
    }

    public partial class AccountCompanyDto
    {
    }

    public partial class AccountCompanyDtoPagedListDto
    {
    }

    public partial class ArenaConfigurationPackageDto
    {
    }

    public partial class AssetGroupAddUserGroupResponse
    {
    }

    public partial class AssetGroupCreateRequest
    {
    }

    public partial class AssetGroupDto
    {
    }

    public partial class AssetGroupDtoPagedListDto
    {
    }

    public partial class AssetGroupRemoveUserGroupResponse
    {
    }

    public partial class AssetRailcarDto
    {
    }

    public partial class AssetRailcarLocationDtoAssetRailcarPagedListDto
    {
    }

    public partial class AssetRailcarTypeDto
    {
    }

    public partial class AssetTypeDto
    {
    }

    public partial class BatteryDto
    {
    }

    public partial class BatteryHistoryResponse
    {
    }

    public partial class CompanyType
    {
    }

    public partial class CreateAssetRailcarDto
    {
    }

    public partial class CreateCompanyDto
    {
    }

    public partial class DeviceConnectionResponseResultSet
    {
    }

    public partial class DeviceGroupCreateRequest
    {
    }

    public partial class DeviceGroupDeviceAddRequest
    {
    }

    public partial class DeviceGroupFileSetRequest
    {
    }

    public partial class DeviceGroupResponse
    {
    }

    public partial class DeviceGroupResponseResultSet
    {
    }

    public partial class DeviceGroupUpdateRequest
    {
    }

    public partial class DeviceInstallationDto
    {
    }

    public partial class DeviceMessageResultSet
    {
    }

    public partial class DeviceMessagesFileResult
    {
    }

    public partial class DeviceMoveRequest
    {
    }

    public partial class DeviceNotesDto
    {
    }

    public partial class GeoJsonMultiPoint
    {
    }

    public partial class GeoJsonPoint
    {
    }

    public partial class GeoMetrixFtpDto
    {
    }

    public partial class InstallerDto
    {
    }

    public partial class InstallerLocationResponse
    {
    }

    public partial class IoTHubShipmentDetailDto
    {
    }

    public partial class KittingRecordDto
    {
    }

    public partial class NewAccount
    {
    }

    public partial class NewInstallerLocation
    {
    }

    public partial class NewWorkspace
    {
    }

    public partial class PackRecordDto
    {
    }

    public partial class ProcessingLogEntityResultSet
    {
    }

    public partial class SAPFileInfoDTOResultSet
    {
    }

    public partial class SensorTypeDto
    {
    }

    public partial class ShipmentDetailCreateRequest
    {
    }

    public partial class ShipmentDetailResponse
    {
    }

    public partial class ShipmentDetailResponseResultSet
    {
    }

    public partial class ShipmentHistoryCreateRequest
    {
    }

    public partial class ShipmentHistoryPutRequest
    {
    }

    public partial class ShipmentHistoryResponse
    {
    }

    public partial class ShipmentHistoryResponseResultSet
    {
    }

    public partial class SplcDto
    {
    }

    public partial class UpdateInstallerLocation
    {
    }

    public partial class WorkspaceDto
    {
    }
}

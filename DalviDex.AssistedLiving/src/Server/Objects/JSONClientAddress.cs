using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Objects
{
  /// <summary>
  /// The IsSecret flag travels with the address as a plain bool.
  /// </summary>
  public class JSONClientAddress : SharedCore.Server.Json.Objects.JsonBaseObject
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The main address.</value>
    [JsonProperty(PropertyName = "MainAddress")]
    internal string MainAddress { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The care of.</value>
    [JsonProperty(PropertyName = "CareOf")]
    internal string CareOf { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The zip code.</value>
    [JsonProperty(PropertyName = "ZipCode")]
    internal string ZipCode { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The city.</value>
    [JsonProperty(PropertyName = "City")]
    internal string City { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The door code.</value>
    [JsonProperty(PropertyName = "DoorCode")]
    internal string DoorCode { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value><c>true</c> if this instance is secret; otherwise, <c>false</c>.</value>
    [JsonProperty(PropertyName = "IsSecret")]
    internal bool IsSecret { get; set; }

    /// <summary>
    ///
    /// </summary>
    /// <value>The type of the address.</value>
    [JsonProperty(PropertyName = "AddressType")]
    internal int AddressType { get; set; }

    /// <summary>
    /// This has no JsonProperty attribute and is internal, so it is never written to or read from
    /// JSON.
    /// </summary>
    internal string ClientId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <param name="modelObject">The model object.</param>
    /// <returns><c>true</c> if success, <c>false</c> otherwise.</returns>
    public override bool MapFromModel(object modelObject)
    {
      if(!base.MapFromModel(modelObject))
      {
        return false;
      }
      // Only a ClientAddress model is mapped; ClientId is not copied either way.
      if(modelObject is DalviDex.AssistedLiving.Model.ClientAddress address)
      {
        this.MainAddress = address.MainAddress;
        this.CareOf = address.CareOf;
        this.ZipCode = address.ZipCode;
        this.City = address.City;
        this.DoorCode = address.DoorCode;
        this.IsSecret = address.IsSecret;
        // The enum is sent as its number, so reordering ClientAddressType changes what the server
        // receives.
        this.AddressType = (int)address.AddressType;
        return true;
      }
      return false;
    }

    /// <summary>
    ///
    /// </summary>
    /// <param name="modelObject">The model object.</param>
    /// <returns><c>true</c> if success, <c>false</c> otherwise.</returns>
    public override bool MapToModel(object modelObject)
    {
      if(!base.MapToModel(modelObject))
      {
        return false;
      }
      if(modelObject is DalviDex.AssistedLiving.Model.ClientAddress address)
      {
        address.MainAddress = this.MainAddress;
        address.CareOf = this.CareOf;
        address.ZipCode = this.ZipCode;
        address.City = this.City;
        address.DoorCode = this.DoorCode;
        address.IsSecret = this.IsSecret;
        // The number is cast without checking, so an unknown value becomes an undefined enum
        // member and does not throw.
        address.AddressType = (DalviDex.AssistedLiving.Model.ClientAddressType)this.AddressType;
        return true;
      }
      return false;
    }
  }
}

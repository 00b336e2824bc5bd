using Newtonsoft.Json;
namespace DalviDex.AssistedLiving.Server.Objects
{
  /// <summary>
  /// The phone type travels as an int, matching ClientPhoneNumberType by its numeric value.
  /// </summary>
  public class JSONClientPhoneNumber : SharedCore.Server.Json.Objects.JsonBaseObject
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The number.</value>
    [JsonProperty(PropertyName = "Number")]
    internal string Number { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value><c>true</c> if this instance is secret; otherwise, <c>false</c>.</value>
    [JsonProperty(PropertyName = "IsSecret")]
    internal bool IsSecret { get; set; }

    /// <summary>
    ///
    /// </summary>
    /// <value>The type of the phone number.</value>
    [JsonProperty(PropertyName = "PhoneNumberType")]
    internal int PhoneNumberType { get; set; }

    /// <summary>
    /// Not serialized: it has no JsonProperty attribute and is internal.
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
      if(modelObject is DalviDex.AssistedLiving.Model.ClientPhoneNumber phoneNumber)
      {
        this.Number = phoneNumber.Number;
        this.IsSecret = phoneNumber.IsSecret;
        // Renumbering ClientPhoneNumberType would change the value sent.
        this.PhoneNumberType = (int)phoneNumber.PhoneNumberType;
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
      if(modelObject is DalviDex.AssistedLiving.Model.ClientPhoneNumber phoneNumber)
      {
        phoneNumber.Number = this.Number;
        phoneNumber.IsSecret = this.IsSecret;
        // The cast does not check the value, so a number the enum does not define passes through
        // unchecked.
        phoneNumber.PhoneNumberType = (DalviDex.AssistedLiving.Model.ClientPhoneNumberType)this.PhoneNumberType;
        return true;
      }
      return false;
    }
  }
}

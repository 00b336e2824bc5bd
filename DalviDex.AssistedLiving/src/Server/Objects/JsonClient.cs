using Newtonsoft.Json;
using System;
using System.Collections.Generic;
namespace DalviDex.AssistedLiving.Server.Objects
{
  /// <summary>
  /// Client record as exchanged with the server. The id is mapped by JsonIdentifiableObject; the
  /// lists here are filled only by deserialization, because neither map method touches them.
  /// </summary>
  public class JsonClient : JsonIdentifiableObject
  {
    /// <summary>
    ///
    /// </summary>
    /// <value>The first name.</value>
    [JsonProperty(PropertyName = "FirstName")]
    public string FirstName { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The last name.</value>
    [JsonProperty(PropertyName = "LastName")]
    public string LastName { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The national identifier number.</value>
    [JsonProperty(PropertyName = "NationalIdNumber")]
    internal string NationalIdNumber { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The external identifier.</value>
    [JsonProperty(PropertyName = "ExternalId")]
    public string ExternalId { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value>The qr code.</value>
    [JsonProperty(PropertyName = "QRCode")]
    public string QRCode { get; set; } = string.Empty;

    /// <summary>
    ///
    /// </summary>
    /// <value><c>true</c> if this instance is confidentiality flagged; otherwise, <c>false</c>.</value>
    [JsonProperty(PropertyName = "ConfidentialityFlagged")]
    public bool IsConfidentialityFlagged { get; set; } = true;

    /// <summary>
    ///
    /// </summary>
    /// <value>The client number.</value>
    [JsonProperty(PropertyName = "ClientNumber")]
    internal int ClientNumber { get; set; }

    /// <summary>
    /// Gets or sets the addresses.
    /// </summary>
    /// <value>The addresses.</value>
    [JsonProperty(PropertyName = "Addresses")]
    public List<JSONClientAddress> Addresses { get; set; } = new List<JSONClientAddress>();

    /// <summary>
    /// Gets or sets the phone numbers.
    /// </summary>
    /// <value>The phone numbers.</value>
    [JsonProperty(PropertyName = "PhoneNumbers")]
    public List<JSONClientPhoneNumber> PhoneNumbers { get; set; } = new List<JSONClientPhoneNumber>();

    /// <summary>
    ///
    /// </summary>
    /// <value>The comments.</value>
    [JsonProperty(PropertyName = "Comments")]
    public List<JSONClientComment> Comments { get; set; } = new List<JSONClientComment>();

    /// <summary>
    ///
    /// </summary>
    /// <value>The associations.</value>
    [JsonProperty(PropertyName = "Associations")]
    public List<JSONClientAssociation> Associations { get; set; } = new List<JSONClientAssociation>();

    /// <summary>
    ///
    /// </summary>
    /// <param name="modelObject">The model object.</param>
    /// <returns><c>true</c> if success, <c>false</c> otherwise.</returns>
    public override bool MapFromModel(object modelObject)
    {
      // The base class maps the id first; if that fails, no client field is copied.
      if(!base.MapFromModel(modelObject))
      {
        return false;
      }
      // Any other model type returns false even after the base has written the id.
      if(modelObject is DalviDex.AssistedLiving.Model.Client client)
      {
        this.FirstName = client.Firstname;
        this.LastName = client.Lastname;
        this.NationalIdNumber = client.NationalIdNumber;
        this.ExternalId = client.ExternalId;
        this.QRCode = client.QRCode;
        this.IsConfidentialityFlagged = client.IsConfidentialityFlagged;
        // An empty or null client number becomes 0. Other text must be numeric, or Convert.ToInt32
        // throws FormatException. Example: "42" gives 42.
        this.ClientNumber = string.IsNullOrEmpty(client.ClientNumber) ? 0 : System.Convert.ToInt32(client.ClientNumber);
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
      // The id is written to the model before the type check, so a non-client object still gets
      // its ObjectId set.
      if(!base.MapToModel(modelObject))
      {
        return false;
      }
      if(modelObject is DalviDex.AssistedLiving.Model.Client client)
      {
        client.Firstname = this.FirstName;
        client.Lastname = this.LastName;
        client.NationalIdNumber = this.NationalIdNumber;
        client.ExternalId = this.ExternalId;
        client.QRCode = this.QRCode;
        // 0 maps back to an empty string, reversing the rule used on the way in. Example: "" gives
        // 0 gives "", and "007" gives 7 gives "7".
        client.ClientNumber = (this.ClientNumber == 0) ? string.Empty : this.ClientNumber.ToString();
        // Built with one space between the names, so an empty last name leaves a trailing space:
        // "A" and "" give "A ".
        client.Fullname = this.FirstName + " " + this.LastName;
        client.IsConfidentialityFlagged = this.IsConfidentialityFlagged;
        return true;
      }
      return false;
    }
  }
}

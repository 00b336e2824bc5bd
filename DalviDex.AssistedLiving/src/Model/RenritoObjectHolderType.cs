namespace DalviDex.AssistedLiving.Model
{
	///<summary>
	/// The type of Holder an object can represent
	///</summary>
	public enum RenritoObjectHolderType
	{
		///<summary>
		/// The holder is a client.
		///</summary>
		Client = 1,

		///<summary>
		/// The holder is a location.
		///</summary>
		Location = 2,
		LOCATION = Location,

		///<summary>
		/// The holder is a keysafe.
		///</summary>
		KeySafe = 3,

		///<summary>
		/// The holder is a medicine cabinet.
		///</summary>
		MedicineCabinet = 4,

		/// <summary>
		/// Unknown at 255 marks a holder type that is not recognised.
		/// </summary>
		Unknown = 255
	}
}

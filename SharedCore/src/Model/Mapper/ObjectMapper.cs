using System;
using SharedCore.Logging;
namespace SharedCore.Model.Mapper
{
	/// <summary>
	/// Base for converting between model objects and IMappedModelObject types. The field copying
	/// itself is done by the mapped type's own MapFromModel and MapToModel.
	/// </summary>
	public abstract class ObjectMapper
	{
		private const string DEBUG_TAG = nameof(ObjectMapper);

        /// <summary>
        ///     Map a models object to the "Mapped"-version of it
        /// </summary>
        /// <param name="modelObject">
        ///     The object of the model you would like "Mapped" into the mapper object
        /// </param>
        /// <param name="mappedObject">
        ///     If you want to use an existing mapped object, and map the model object into it, provide it through this param
        /// </param>
        /// <returns>
        ///     A mapped version of the model object
        /// </returns>
        /// <exception cref="ArgumentException">
        ///     If model object argument is missing
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     If the mapping could not be made successfully
        /// </exception>
        public T MapFromModel<T>(object modelObject, T mappedObject = null) where T : class, IMappedModelObject, new()
		{
			// ArgumentNullException derives from ArgumentException, matching the documented
			// exception.
			if (modelObject == null)
				throw new ArgumentNullException(nameof(modelObject));

			// Without a target, a fresh T is created. With one, the target is filled in place and
			// that same instance is returned.
			if (mappedObject == null)
				mappedObject = new T();

            // A false result logs and throws, so no partly mapped object is returned. A passed-in
            // target may still have been changed before the failure.
            if(!mappedObject.MapFromModel(modelObject))
            {
                Logger.Warn(DEBUG_TAG, $"Error; failed mapping from {modelObject} into a {typeof(T).Name} variant!");

                throw new InvalidOperationException("Failed to map");
            }

			return mappedObject;
		}

        /// <summary>
        ///     Map this "mapped" version of the model object into its model
        /// </summary>
        /// <param name="mappedObject">
        ///     The "mapped" object you would like to translate to its native version
        /// </param>
        /// <param name="modelObject">
        ///     If you want to use an existing model object, and map the mapped object into it, provide it through this param
        /// </param>
        /// <returns>
        ///     A Model version of the model object
        /// </returns>
        /// <exception cref="ArgumentException">
        ///     If mapped object argument is missing
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     If the mapping could not be made successfully
        /// </exception>
        public D MapToModel<T, D>(T mappedObject, D modelObject = null) where T : IMappedModelObject, new() where D : class, new()
        {
            if (mappedObject == null)
                throw new ArgumentNullException(nameof(mappedObject));

            // The same fresh-or-in-place rule as MapFromModel applies, here for model type D.
            if (modelObject == null)
                modelObject = new D();

            // Failure logs and throws. A supplied modelObject may already be partly overwritten.
            if (!mappedObject.MapToModel(modelObject))
            {
                Logger.Warn(DEBUG_TAG, $"Error; failed mapping from {mappedObject} into a {typeof(D).Name} variant!");

                throw new InvalidOperationException("Failed to map");
            }

            return modelObject;
        }
	}
}

namespace SOLRANEX.Forms.Services.Motion
{
	/// <summary>
	/// Whether a reading is one number or a vector.
	/// </summary>
	public enum MotionSensorValueType
	{
		/// <summary>
		/// A single value.
		/// </summary>
		Single,

		/// <summary>
		/// A vector.
		/// </summary>
		Vector
	}
}

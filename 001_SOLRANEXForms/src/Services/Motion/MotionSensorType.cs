namespace SOLRANEX.Forms.Services.Motion
{
	/// <summary>
	/// Framework Sensor Type
	/// </summary>
    public enum MotionSensorType
	{
		/// <summary>
		/// Accelerometer
		/// </summary>
		Accelerometer,

		/// <summary>
		/// Gyroscope 
		/// </summary>
		Gyroscope,

		/// <summary>
		/// Magnetometer
		/// </summary>
		Magnetometer,

		/// <summary>
		/// Compass
		/// </summary>
		Compass
	}
}

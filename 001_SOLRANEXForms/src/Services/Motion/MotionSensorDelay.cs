namespace SOLRANEX.Forms.Services.Motion
{
	/// <summary>
	/// Sensor Value Delay
	/// </summary>
    public enum MotionSensorDelay
	{
		/// <summary>
		/// The highest available level of sensitivity for the particular sensor.
		/// </summary>
		Fastest = 0,

		/// <summary>
		/// A rate suitable for games.
		/// </summary>
		Game = 20,

		/// <summary>
		/// A rate suitable for the user interface.
		/// </summary>
		Ui = 60,

		/// <summary>
		/// The default rate - suitable for screen orientations.
		/// </summary>
		Default = 200
	}
}

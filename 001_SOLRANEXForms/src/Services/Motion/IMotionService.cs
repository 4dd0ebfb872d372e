using System;
using SOLRANEX.Forms.Services.Motion;
using SOLRANEX.Core.Services;

namespace SOLRANEX.Forms.Services.Motion
{
	/// <summary>
	/// Motion Sensor Service
	/// </summary>
	public interface IMotionService : IDisposable
	{
		/// <summary>
		/// Sensors are started and stopped one type at a time. Unless given, Start uses
		/// MotionSensorDelay.Default, and Dispose comes from IDisposable.
		/// </summary>
		event EventHandler<SensorValueChangedEventArgs> SensorValueChanged;

		/// <summary>
		/// Gets a value indicating whether the speciied sensor is active.       
		/// </summary>
		/// <param name="sensorType"></param>
		bool IsActive(MotionSensorType sensorType);

		/// <summary>
		/// Starts listening for sensor value changes.       
		/// </summary>
		/// <param name="sensorType">Sensor type.</param>
		/// <param name="interval">Sensor update interval.</param>
		void Start (MotionSensorType sensorType, MotionSensorDelay interval = MotionSensorDelay.Default);

		/// <summary>
		/// Stops listening for sensor value changes.
		/// </summary>
		/// <param name="sensorType">Sensor type.</param>
		void Stop (MotionSensorType sensorType);     
	}
}

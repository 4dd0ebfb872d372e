using System;

namespace SOLRANEX.Forms.Services.Motion
{
	/// <summary>
	/// A new reading of a motion sensor. Nothing in the project reads one yet, so it carries no
	/// values.
	/// </summary>
	public class SensorValueChangedEventArgs : EventArgs
	{
	}
}

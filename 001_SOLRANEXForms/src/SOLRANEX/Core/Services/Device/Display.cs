namespace SOLRANEX.Core.Services.Device
{
    /// <summary>
    /// The device's screen.
    /// </summary>
    public class Display
    {
        public Display(double height)
        {
            Height = height;
        }

        public double Height { get; }
    }
}

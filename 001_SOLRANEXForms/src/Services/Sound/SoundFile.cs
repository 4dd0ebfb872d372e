namespace SOLRANEX.Forms.Services.Sound
{
    /// <summary>
    /// A sound file loaded by the ISoundService.
    /// </summary>
    public class SoundFile
    {
        /// <summary>
        /// The file name it was loaded from.
        /// </summary>
        public string Filename { get; set; }
    }
}

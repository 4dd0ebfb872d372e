using System;
using System.Threading.Tasks;

using SOLRANEX.Core.Services;

namespace SOLRANEX.Forms.Services.Sound
{
    /// <summary>
    /// Cross platform Sound implementations
    /// </summary>
    public interface ISoundService : IService, IDisposable
    {
        /// <summary>
        /// Volume 0.0 - 1.0
        /// </summary>
        /// <value>The volume.</value>
        double Volume { get; set; }

        /// <summary>
        /// Current time of the player in seconds
        /// </summary>
        /// <value>The current time.</value>
        double CurrentTime { get; }

        /// <summary>
        /// Whether or not the player is currently playing.
        /// </summary>
        /// <value><c>true</c> if this instance is playing; otherwise, <c>false</c>.</value>
        bool IsPlaying { get; }

        /// <summary>
        /// PlayAsync takes isLooping, and only this getter exposes it.
        /// </summary>
        bool IsLooping { get; }


        /// <summary>
        /// The currently playing file
        /// </summary>
        /// <value>The current file.</value>
        SoundFile CurrentFile { get; }

        /// <summary>
        /// Raised when playback of a file finishes.
        /// </summary>
        event EventHandler SoundFileFinished;

        /// <summary>
        /// isLooping defaults to false, so a file plays once unless asked otherwise.
        /// </summary>
        Task<SoundFile> PlayAsync (string filename, bool isLooping = false);
        Task<SoundFile> SetMediaAsync (string filename);
        Task GoToAsync (double position);
        /// <summary>
        /// Play, Pause and Stop take no file, so they act on whatever was last loaded.
        /// </summary>
        void Play ();
        void Stop ();
        void Pause ();
    }
}

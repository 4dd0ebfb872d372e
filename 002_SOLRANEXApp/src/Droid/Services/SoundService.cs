/*
 * Keeps at most one MediaPlayer in _Player. SetMediaAsync releases any earlier player, prepares a
 * new one from the asset and records CurrentFile, and PlayAsync adds looping and starts it. Stop
 * releases the player and nulls both fields, so the state properties read 0 or false until media
 * is set again.
 */
using System;
using System.Threading.Tasks;
using Android.Media;
using SOLRANEX.Core.Services;
using SOLRANEX.Forms.Services.Sound;

namespace SOLRANEX.App.Droid.Services
{
    /// <summary>
    /// Plays one sound file at a time from the app's assets through a MediaPlayer.
    /// </summary>
    public class SoundService : AService, ISoundService
    {
        private MediaPlayer _Player;

        public override Type IService => typeof(ISoundService);

        public double Volume { get; set; } = 1.0;

        /// <summary>
        /// MediaPlayer reports milliseconds, so a position of 2500 ms reads as 2.5 seconds.
        /// </summary>
        public double CurrentTime => _Player == null ? 0 : _Player.CurrentPosition / 1000.0;

        public bool IsPlaying => _Player != null && _Player.IsPlaying;

        public bool IsLooping => _Player != null && _Player.Looping;

        public SoundFile CurrentFile { get; private set; }

        public event EventHandler SoundFileFinished;

        public async Task<SoundFile> PlayAsync(string filename, bool isLooping = false)
        {
            // _Player is non-null after this call, so the Looping assignment that follows has a
            // player to set.
            var file = await SetMediaAsync(filename);
            _Player.Looping = isLooping;
            Play();
            return file;
        }

        public Task<SoundFile> SetMediaAsync(string filename)
        {
            // Releasing the previous player first keeps only one player alive at a time.
            Stop();
            _Player = new MediaPlayer();
            var descriptor = Android.App.Application.Context.Assets.OpenFd(filename);
            _Player.SetDataSource(descriptor.FileDescriptor, descriptor.StartOffset, descriptor.Length);
            descriptor.Close();
            // Prepare blocks until the media is ready, so the returned task is already complete.
            _Player.Prepare();
            CurrentFile = new SoundFile { Filename = filename };
            return Task.FromResult(CurrentFile);
        }

        public Task GoToAsync(double position)
        {
            // Seconds become whole milliseconds by truncation, so 1.2345 s seeks to 1234 ms.
            _Player?.SeekTo((int)(position * 1000));
            return Task.CompletedTask;
        }

        public void Play()
        {
            if (_Player == null)
            {
                return;
            }
            // Volume is read only here, so a change takes effect at the next Play. Both channels
            // get the same level.
            _Player.SetVolume((float)Volume, (float)Volume);
            _Player.Start();
        }

        public void Pause()
        {
            if (IsPlaying)
            {
                _Player.Pause();
            }
        }

        public void Stop()
        {
            if (_Player == null)
            {
                return;
            }
            _Player.Stop();
            _Player.Release();
            // App.SetBackgroundMusic treats a null CurrentFile as nothing loaded and reloads the
            // track with PlayAsync instead of resuming.
            _Player = null;
            CurrentFile = null;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}

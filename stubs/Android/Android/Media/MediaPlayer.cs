// Stand-in for Xamarin.Android (Mono.Android, not usable here): Android.Media.MediaPlayer, its state only (no sound).
using System;
using System.Diagnostics;

namespace Android.Media
{
    /// <summary>
    /// Follows Android's player states (idle, initialized, prepared, started, paused, stopped) and the
    /// play position; it makes no sound. A call in the wrong state throws, as on a device.
    /// </summary>
    public class MediaPlayer : Java.Lang.Object
    {
        private readonly Stopwatch _Clock = new Stopwatch();
        private long _PositionOffset;
        private State _State = State.Idle;

        /// <summary>
        /// Android's playback-completed and error states are missing here, so playback never ends.
        /// </summary>
        private enum State
        {
            Idle,
            Initialized,
            Prepared,
            Started,
            Paused,
            Stopped,
            End
        }

        /// <summary>
        /// Where the data came from: a path, or an asset path for a descriptor.
        /// </summary>
        public string DataSource { get; private set; }

        public bool Looping { get; set; }

        public float LeftVolume { get; private set; } = 1f;

        public float RightVolume { get; private set; } = 1f;

        public bool IsPlaying
        {
            get { return _State == State.Started; }
        }

        public int CurrentPosition
        {
            // Unlike Android, the position has no duration cap and does not wrap when Looping is
            // set.
            get { return (int)(_PositionOffset + _Clock.ElapsedMilliseconds); }
        }

        public void SetDataSource(string path)
        {
            _Require(State.Idle);
            DataSource = path;
            _State = State.Initialized;
        }

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
        {
            _Require(State.Idle);
            // The offset and length are ignored here, unlike Android, which plays only that part
            // of the file.
            DataSource = fd.Path;
            _State = State.Initialized;
        }

        public void Prepare()
        {
            _Require(State.Initialized, State.Stopped);
            _Seek(0);
            _State = State.Prepared;
        }

        public void Start()
        {
            _Require(State.Prepared, State.Started, State.Paused);
            _Clock.Start();
            _State = State.Started;
        }

        public void Pause()
        {
            _Require(State.Started, State.Paused);
            _Clock.Stop();
            _State = State.Paused;
        }

        public void Stop()
        {
            _Require(State.Prepared, State.Started, State.Paused, State.Stopped);
            _Clock.Stop();
            _State = State.Stopped;
        }

        public void SeekTo(int msec)
        {
            _Require(State.Prepared, State.Started, State.Paused);
            _Seek(msec);
        }

        public void SetVolume(float leftVolume, float rightVolume)
        {
            LeftVolume = leftVolume;
            RightVolume = rightVolume;
        }

        public void Reset()
        {
            _Clock.Reset();
            _PositionOffset = 0;
            DataSource = null;
            _State = State.Idle;
        }

        public void Release()
        {
            _Clock.Reset();
            _State = State.End;
        }

        private void _Seek(long msec)
        {
            _PositionOffset = msec;
            if (_Clock.IsRunning)
            {
                _Clock.Restart();
            }
            else
            {
                _Clock.Reset();
            }
        }

        private void _Require(params State[] states)
        {
            if (Array.IndexOf(states, _State) < 0)
            {
                // Android throws Java.Lang.IllegalStateException here, not this exception.
                throw new InvalidOperationException("MediaPlayer is in state " + _State);
            }
        }
    }
}

using System;

namespace DriverEasyWPF.Services.Runner.Restart
{
    /// <summary>
    /// The end of a driver download: its state, and the error when it failed.
    /// </summary>
    public class CompletedEventArgs : EventArgs
    {
        public readonly CompletedState State;
        public readonly Exception Error;

        public CompletedEventArgs(CompletedState state, Exception error)
        {
            State = state;
            Error = error;
        }
    }
}

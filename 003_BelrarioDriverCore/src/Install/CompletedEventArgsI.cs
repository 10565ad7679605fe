using System;

namespace Belrario.Driver.Core.Install
{
    public enum CompletedStateI
    {
        InstallSucceed,
        InstallSucceedOrRestart,
        InstallSucceedNotInf,
        InstallSuccessful
    }

    public class CompletedEventArgsI : EventArgs
    {
        public readonly CompletedStateI State;

        public CompletedEventArgsI(CompletedStateI state, string errorMessage)
        {
            State = state;
        }
    }
}

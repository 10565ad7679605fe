/*
 * Carries a progress value scaled to one fifth by Convert.ToInt32, so 50 becomes 10.
 */
using System;

namespace Belrario.Driver.Core.Install
{
    public class ProgressChangedEventArgsI : EventArgs
    {
        public readonly int Progress;

        public ProgressChangedEventArgsI(int Progress)
        {
            this.Progress = Convert.ToInt32(Progress * 0.2);
        }
    }
}

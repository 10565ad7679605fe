/*
 * Entry point that dispatches on the first argument: codes 0 to 3 each call one Caller action, but
 * only when the total argument count, action code included, is exactly 5, 4, 3 or 4 respectively.
 */
using System;
using System.Windows.Forms;
using Belrario.DriverInstall.Entity;

namespace Belrario.DriverInstall
{
	static class Program
	{		
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

            string nAction = args[0];
            // An unknown action code or a wrong argument count matches no branch, so the process
            // exits without doing anything.
            if (nAction.Equals("0"))
            {
                if (args.Length == 5)
                {
                    Caller.RetorePointOnly(args);
                }
            }   
            else if (nAction.Equals("1"))
            {
                if (args.Length == 4)
                {
                    Caller.RetorePointAndInstall(args);
                }
            }
            else if (nAction.Equals("2"))
            {
                if (args.Length == 3)
                {
                    Caller.DriverRestore(args);
                }
            }
            else if (nAction.Equals("3"))
            {
                if(args.Length == 4)
                    Caller.DriverUninstall(args);
            }
        }
    }
}

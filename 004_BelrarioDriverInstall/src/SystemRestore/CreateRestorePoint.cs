/*
 * Decides whether driver installation goes ahead after a restore point attempt. Execute shows a
 * RestorePrompt dialog built from arguments[1] and an output file path, then reads that file. Any
 * text found there, or any exception, counts as an error, and the user is asked whether to
 * continue.
 */
using System;
using System.IO;

using System.Windows.Forms;
using System.Text;

namespace Belrario.DriverInstall.SystemRestore
{
    public class CreateRestorePoint
    {
        private Language _language;

        public bool Execute(string[] arguments)
        {
			_language = Language.GetInstance();

			bool continueInstall = true;
            // Without exactly three arguments no restore point is attempted and installation
            // continues.
            if (arguments.Length != 3)
            {
                return continueInstall;
            }
            try
            {
                // The output file sits in arguments[0]'s folder under the name arguments[2]. It is
                // deleted first so that error text left from an earlier run is not read as a new
                // failure.
                string outputFileFullName = Path.Combine(Path.GetDirectoryName(arguments[0]), arguments[2]);
				//delete if exist before
				if(File.Exists(outputFileFullName))
				{
					File.Delete(outputFileFullName);
				}

                RestorePrompt warnning = new RestorePrompt(arguments[1], outputFileFullName);
                warnning.ShowDialog();

                string errorMsg=null;
				//check file content,if file exist and content is not empty,means has error
                if (File.Exists(outputFileFullName))
                {
                    errorMsg=File.ReadAllText(outputFileFullName);
                }
                
                if (!string.IsNullOrEmpty(errorMsg)&&!IsContinueOnError(errorMsg))
                {
                    continueInstall = false;
                }
            }
            catch(Exception ex)
            {
                if (!IsContinueOnError(ex.Message))
                {
                    continueInstall = false;
                }
            }
            return continueInstall;
        }
		
		private bool IsContinueOnError(string errorMsg)
		{
	        StringBuilder info=new StringBuilder();

			info.AppendLine(_language.GetString("CannotCreateRestore")).AppendLine().Append(_language.GetString("ErrorMsg")).AppendLine(errorMsg).AppendLine().AppendLine(_language.GetString("ContinueInstallDriver"));

			DialogResult result=MessageBox.Show(info.ToString(),_language.GetString("Install"),MessageBoxButtons.YesNo,MessageBoxIcon.Warning);
			return result==DialogResult.Yes;
		} 
    }
}

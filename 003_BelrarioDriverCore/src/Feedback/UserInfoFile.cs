/*
 * Writes caller-supplied request, response and user-info texts to files in a working folder and
 * packages the user-info file as a zip. Callers set the three content properties, then call
 * Export. Export deletes files from any earlier export, writes each non-empty content to
 * request.xml, response.txt and userinfo.txt, and compresses userinfo.txt alone into userinfo.zip.
 * An empty or missing user-info text leaves no userinfo.txt, which Export reports through
 * IsUserCancelExport. Each of the four file paths is fixed from WorkingPath the first time it is
 * read, and WorkingPath defaults to the expanded %tmp% folder.
 */
using System;
using System.IO;
using Belrario.Driver.Core.Domain;
using System.Management;
using System.Windows.Forms;

namespace Belrario.Driver.Core.Feedback
{
    public class UserInfoFile
    {
      
        private const string exportRequestFileName = "request.xml";
        private const string exportResponseFileName = "response.txt";
        private const string exportUserInfo = "userinfo.txt";
        private const string zipFileName = "userinfo.zip";

        private string _workingPath;
        private string exportRequestFilePath;
        private string exportResponseFilePath;
        private string exportUserInfoFilePath;
        private string exportZipFilePath;
        private bool _isUserCancelExport = false;

        /// <summary>
        /// Hold the texts to be written; they are only read when Export runs.
        /// </summary>
        private string _requestFileContent;
        private string _responseFileContent;
        private string _userInfoFileContent;

        
        public string WorkingPath
        {
            get { return this._workingPath; }
            set { this._workingPath = value; }
        }


        public string ExportRequestFilePath
        {
            get 
            {
                // Cached on first read; like the other three paths, it ignores later WorkingPath
                // changes.
                if (String.IsNullOrEmpty(this.exportRequestFilePath))
                {
                    this.exportRequestFilePath = Path.Combine(WorkingPath, exportRequestFileName);
                }
                return this.exportRequestFilePath;
            }
           
        }

        public string ExportResponseFilePath
        {
            get 
            {
                if (String.IsNullOrEmpty(this.exportResponseFilePath))
                {
                    this.exportResponseFilePath = Path.Combine(WorkingPath, exportResponseFileName);
                }

                return this.exportResponseFilePath;
            }
        }

        public string ExportUserInfoFilePath
        {
            get 
            { 
                if (String.IsNullOrEmpty(this.exportUserInfoFilePath))
                {
                    this.exportUserInfoFilePath = Path.Combine(WorkingPath, exportUserInfo);
                }

                return this.exportUserInfoFilePath;
            }            
        }

        public string ExportZipFilePath
        {
            get
            {
                if (String.IsNullOrEmpty(this.exportZipFilePath))
                {
                    this.exportZipFilePath = Path.Combine(WorkingPath, zipFileName);
                }
                return this.exportZipFilePath;
            }
        }


        public bool IsUserCancelExport
        {
            get { return this._isUserCancelExport; }
        }

        public UserInfoFile()
        {
            WorkingPath = Environment.ExpandEnvironmentVariables("%tmp%");
        }

        public string RequestFileContent
        {
            get { return this._requestFileContent; }
            set { this._requestFileContent = value; }
        }

        public string ResponseFileContent
        {
            get { return this._responseFileContent; }
            set { this._responseFileContent = value; }
        }

        public string UserInfoFileContent
        {
            get { return this._userInfoFileContent; }
            set { this._userInfoFileContent = value; }
        }

        /// <summary>
        /// Writes each content only when it is non-empty, so a null or empty value leaves its file
        /// absent after ClearExportFiles.
        /// </summary>
        private void ExportFileLoad()
        {
            if (!String.IsNullOrEmpty(this.RequestFileContent))
            {
                // When WorkingPath is absolute, the export path is already rooted and Path.Combine
                // returns it unchanged. Any existing file there is overwritten.
                StreamWriter sw = new StreamWriter(Path.Combine(WorkingPath, this.ExportRequestFilePath));
                sw.Write(this.RequestFileContent);
                sw.Close();
            }

            if (!String.IsNullOrEmpty(this.ResponseFileContent))
            {
                StreamWriter sw = new StreamWriter(Path.Combine(WorkingPath, this.ExportResponseFilePath));
                sw.Write(this.ResponseFileContent);
                sw.Close();
            }

            if (!String.IsNullOrEmpty(this.UserInfoFileContent))
            {
                StreamWriter sw = new StreamWriter(Path.Combine(WorkingPath, this.ExportUserInfoFilePath));
                sw.Write(this.UserInfoFileContent);
                // Close flushes the text to disk before Export checks for the file and zips it.
                sw.Close();
            }
        }

        public String Export()
        {
            // Clearing first means a userinfo.txt left by an earlier call cannot be taken for this
            // one.
            ClearExportFiles();

            this.ExportFileLoad();

            // Reset on each call so an earlier cancel does not carry over.
            this._isUserCancelExport = false;

            // userinfo.txt exists only if UserInfoFileContent was non-empty. For example, an empty
            // string sets the flag and no zip is made.
            if (!File.Exists(this.ExportUserInfoFilePath))
            {
                this._isUserCancelExport = true;
                return this.ExportZipFilePath;
            }
            

            ZipTool zip = new ZipTool();
            // Only userinfo.txt goes into the zip. request.xml and response.txt stay in
            // WorkingPath until the next ClearExportFiles.
            zip.CompressFile(this.ExportUserInfoFilePath, this.ExportZipFilePath);

            return this.ExportZipFilePath;
        }

        public void ClearExportFiles()
        {

            // Deletes in the order request, response, user info, zip. Any exception is swallowed
            // and skips the deletes that follow it.
            try
            {
                if ( File.Exists(this.ExportRequestFilePath))
                {
                    File.Delete(this.ExportRequestFilePath);
                }

                if (  File.Exists(this.ExportResponseFilePath))
                {
                    File.Delete(this.ExportResponseFilePath);
                }

                if ( File.Exists(this.ExportUserInfoFilePath))
                {
                    File.Delete(this.ExportUserInfoFilePath);
                }

                if ( File.Exists(this.ExportZipFilePath))
                {
                    File.Delete(this.ExportZipFilePath);
                }
            }
            catch (Exception ex)
            {

            }
        }


    }
}

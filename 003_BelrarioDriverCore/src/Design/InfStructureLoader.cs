/*
 * Fetches an XML file manifest over HTTP and turns it into an InfStructure, a list of files to
 * download. Each file gets a server URL, a local path under the folder of the given inf file, a
 * size and a hash string. Download sets up the request and derives the base URL, then hands the
 * response stream to Parse. Parse rebuilds the shared structure field on every call, so the
 * Structure property holds the last parsed result.
 */
namespace Belrario.Driver.Core.Design
{
    using System;
    using System.Xml;

    internal class InfStructureLoader
    {
        private Belrario.Driver.Core.Domain.InfStructure structure;

        public Belrario.Driver.Core.Domain.InfStructure Structure
        {
            get
            {
                return this.structure;
            }
            set
            {
                this.structure = value;
            }
        }

        public Belrario.Driver.Core.Domain.InfStructure Download(string siteUrl, string structureUrl, string infFilePath)
        {
            System.Net.HttpWebRequest request = ((System.Net.HttpWebRequest)(System.Net.WebRequest.Create(structureUrl)));
            request.UserAgent = Belrario.Driver.Core.Domain.About.GetAgentString();
            if ((Belrario.Driver.Core.Domain.Settings.GetInstance().UseDefaultProxy == false))
            {
                request.Proxy = Belrario.Driver.Core.Domain.Settings.GetInstance().GetProxy();
            }
            System.IO.Stream stream = ((System.Net.HttpWebResponse)(request.GetResponse())).GetResponseStream();
            string baseUrl = siteUrl.Substring(0, siteUrl.LastIndexOf(".com") + 4);
            Belrario.Driver.Core.Domain.InfStructure result = this.Parse(baseUrl, stream, infFilePath);
            stream.Close();
            return result;
        }

        public Belrario.Driver.Core.Domain.InfStructure Parse(string baseUrl, System.IO.Stream stream, string infFilePath)
        {
            this.structure = new Belrario.Driver.Core.Domain.InfStructure();
            System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
            // With no resolver, external DTDs and entities in the manifest are not fetched.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(stream);
            // The root element must be "Files" and carry all four attributes; a missing one makes
            // GetNamedItem return null and the read throws.
            System.Xml.XmlNode xmlNode = xmlDocument.SelectSingleNode("Files");
            this.structure.Path = xmlNode.Attributes.GetNamedItem("Path").Value;
            this.structure.ExeFileId = xmlNode.Attributes.GetNamedItem("ExeFileId").Value;
            this.structure.TotalFiles = System.Convert.ToInt32(xmlNode.Attributes.GetNamedItem("TotalFiles").Value);
            this.structure.TotalFilesSize = System.Convert.ToInt64(xmlNode.Attributes.GetNamedItem("TotalFilesSize").Value);
            // Keeps the directory with its trailing backslash: "C:\d\a.inf" gives "C:\d\". A path
            // without a backslash gives an empty string.
            this.structure.InfFileLocalPath = infFilePath.Substring(0, infFilePath.LastIndexOf("\\") + 1);
            System.Xml.XmlNodeList xmlNodeList = xmlDocument.SelectNodes("/Files/File");
            foreach (System.Xml.XmlNode fileNode in xmlNodeList)
            {
                Belrario.Driver.Core.Domain.StructureFile structureFile = new Belrario.Driver.Core.Domain.StructureFile();
                try
                {
                    structureFile.ServerLocation = fileNode.SelectSingleNode("ServerLocation").InnerText;
                    structureFile.LocalLocation = (this.structure.InfFileLocalPath + fileNode.SelectSingleNode("LocalLocation").InnerText);
                    // Rejects entries whose resolved path leaves the folder, such as "..\x.dll".
                    if (!IsWithinFolder(this.structure.InfFileLocalPath, structureFile.LocalLocation))
                    {
                        throw new System.IO.InvalidDataException("LocalLocation must stay within the driver folder: " + structureFile.LocalLocation);
                    }
                    structureFile.FileSize = System.Convert.ToInt32(fileNode.SelectSingleNode("FileSize").InnerText);
                    structureFile.Sha2Char = fileNode.SelectSingleNode("Sha2Char").InnerText;
                    structureFile.DownloadPath = (baseUrl + "/" + structureFile.ServerLocation);
                    // Entries with an empty ServerLocation are still checked but not added to the
                    // list.
                    if (!string.IsNullOrEmpty(structureFile.ServerLocation))
                    {
                        this.structure.StruFiles.Add(structureFile);
                    }
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
            }
            return this.structure;
        }

        /// <summary>
        /// Both paths are made absolute, and an empty folder means the current directory. The
        /// appended separator stops "C:\d" from matching "C:\dx\f". Case is ignored in the
        /// comparison.
        /// </summary>
        private static bool IsWithinFolder(string folder, string path)
        {
            string baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += System.IO.Path.DirectorySeparatorChar;
            }
            string fullPath = System.IO.Path.GetFullPath(path);
            return fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
    }
}

/*
 * Holds one parsed INF: its Version-section values, catalog entries and models with their devices.
 * It also derives typed values from the raw text. The date and version parse failures fall back to
 * MinValue and an empty Version. Catalog lookups choose a catalog by client architecture. They
 * then read the OS attribute that the catalog records for this INF's file name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.Install
{
    public class Inf
    {
        public FileInfo FileInfo;

        public string Signature;
        public string Class;
        public string ClassGUID;
        public string Provider;
        public string DriverVer;
        public string RawDriverDate;
        public string RawDriverVersion;

        public MatchInf MatchInf;
        /// <summary>
        /// Filled by other code; the constructor only makes it empty.
        /// </summary>
        public IDictionary<string, Domain.Device> MatchDevices;
        public IList<CatalogFile> CatalogFileList;

        public IList<Model> ModelList;

        /// <summary>
        /// The lists start empty so DriverPackageParser can add to them directly.
        /// </summary>
        public Inf()
        {
            CatalogFileList = new List<CatalogFile>();
            ModelList = new List<Model>();
            MatchDevices = new Dictionary<string, Domain.Device>();
        }

        public bool IsDisplayDevice
        {
            // Compared case-insensitively, so GUIDs differing only in letter case still match.
            get { return !string.IsNullOrEmpty(ClassGUID) && ClassGUID.Equals(Category.DisplayGuid, StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsPrinterDevice
        {
            get { return !string.IsNullOrEmpty(ClassGUID) && ClassGUID.Equals(Category.PrinterGuid, StringComparison.OrdinalIgnoreCase); }
        }

        public String InstallSectionName
        {
            get
            {
                // Reopens the INF file on every read and needs MatchInf to be set first.
                var infParser = new InfParser(FileInfo.FullName);
                return infParser.GetMatchedModelSectionName(MatchInf.InstallSectionName, OsVersion.ThisMachine.Architecture);
            }
        }

        public DateTime DriverDate
        {
            get
            {
                DateTime driverDate = DateTime.MinValue;
                if (string.IsNullOrEmpty(RawDriverDate))
                    return driverDate;
                // Accepts only month/day/year such as "06/21/2006"; a failed parse leaves
                // MinValue.
                DateTime.TryParseExact(RawDriverDate, "MM/dd/yyyy", DateTimeFormatInfo.InvariantInfo,
                                       DateTimeStyles.AssumeUniversal, out driverDate);
            	return driverDate;
            }
        }

        public Version DriverVersion
        {
            get
            {
                if(!string.IsNullOrEmpty(RawDriverVersion))
                {
                	Version version;
					try
					{
						// E.g. "5.1.2600.0" parses to 5.1.2600.0; text the constructor rejects, or
						// an empty value, yields 0.0.
						version = new Version(RawDriverVersion);
					}
					catch (Exception)
					{
						version = new Version();
					}
                	return version;
                }
            	return new Version();
            }
        }

        /// <summary>
        /// Tries three candidates in order: the exact decorated extension, then the plain NT entry,
        /// then the undecorated entry; null if none matches.
        /// </summary>
        public CatalogFile GetCatalogFileForArchi(string clientArchi)
        {
            if (CatalogFileList.Count == 0) return null;
            // E.g. client architecture "amd64" looks for "NTamd64", compared ignoring case.
            String platformExtension = ("NT" + clientArchi);
            foreach (CatalogFile catalogFile in CatalogFileList)
            {
                if (catalogFile.PlatformExtension.Equals(platformExtension, StringComparison.OrdinalIgnoreCase))
                    return catalogFile;
            }
            foreach (CatalogFile catalogFile in CatalogFileList)
            {
                if (catalogFile.PlatformExtension.Equals(CatalogFile.NT, StringComparison.OrdinalIgnoreCase))
                    return catalogFile;
            }
            foreach (CatalogFile catalogFile in CatalogFileList)
            {
                if (catalogFile.PlatformExtension.Equals(CatalogFile.None))
                    return catalogFile;
            }
            return null;
        }

        public IList<Version> GetOsAttrInCatalog(string clientArchi)
        {
            CatalogFile catalogFile = GetCatalogFileForArchi(clientArchi);
            if (catalogFile == null)
                return null;

            string filePath, infFileName;

            string osAttr = string.Empty;

            filePath = Path.Combine(FileInfo.DirectoryName, catalogFile.FileName);
            infFileName = FileInfo.Name;
            // Any failure opening or reading the catalog leaves osAttr empty, so the method
            // returns null.
            try
            {
                using (CatalogViewer catalog = new CatalogViewer(filePath))
                {

                    osAttr = catalog.GetOsAttr(infFileName);
                }
            }
            catch (Exception)
            {
            }

            if (string.IsNullOrEmpty(osAttr))
            {
                return null;
            }

            IList<Version> list = new List<Version>();
            // Each comma-separated item keeps only the text after its first ':', e.g. "2:6.1"
            // gives version 6.1; items without ':' are used whole.
            foreach (string s in osAttr.ToString().Split(','))
            {
                string v = s.Substring(s.IndexOf(':') + 1).Trim();
                if (!string.IsNullOrEmpty(v))
                    list.Add(new Version(v));
            }

            // Gives null rather than an empty list when no version was found.
            return list.Count == 0 ? null : list;
        }
    }
}

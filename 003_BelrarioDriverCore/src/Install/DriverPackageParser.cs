/*
 * Turns a driver folder into a DriverPackage by finding every .inf file beneath it and parsing
 * each one into an Inf. For each file, an InfParser answers section and key lookups, and only
 * files it reports as primary are kept. Parsing runs in three fixed steps on one Inf. The Version
 * section fills the header fields and catalog entries. The Manufacturer section builds the models
 * and their OS decorations. Each decorated model section then fills the device lists. The last
 * step walks the ModelList the second step built, so the order cannot change.
 */
using System.Collections.Generic;
using System.IO;

namespace Belrario.Driver.Core.Install
{
    public class DriverPackageParser
    {
        /// <summary>
        /// Searches subfolders too, and returns a package with an empty list when no primary INF is
        /// found.
        /// </summary>
        public DriverPackage Parse(DirectoryInfo workingPath)
        {
            FileInfo[] infFiles = workingPath.GetFiles("*.inf", SearchOption.AllDirectories);
            IList<Inf> infList = new List<Inf>();
            foreach (FileInfo infFile in infFiles)
            {
                Inf inf = ParseInf(infFile);
                // ParseInf returns null for files that are not primary INFs, so those are left out
                // here.
                if (inf != null)
                    infList.Add(inf);
            }
            return new DriverPackage {InfList = infList};
        }

        private Inf ParseInf(FileInfo fileInfo)
        {
            Inf inf = null;
            InfParser infParser = new InfParser(fileInfo.FullName);
            // A fresh Inf is only built for primary files; any other file gives null.
            if (infParser.IsPrimary())
            {
                inf = new Inf {FileInfo = fileInfo};
                ReadInfover(inf, infParser);
                ReadModel(inf, infParser);
                // Must run after ReadModel, because it reads the model sections named by the
                // TargetOsVersion entries that ReadModel created.
                ReadTargetOsVersion(inf, infParser);
            }
            return inf;
        }

        /// <summary>
        /// Prunes in two levels: OS versions with no devices are dropped, then models left with no
        /// OS versions are dropped. Each surviving model's OsVersionList is replaced in place, and
        /// inf.ModelList is replaced by a new list.
        /// </summary>
        private void RemoveDeviceFreeTargetOsVersion(Inf inf)
        {
            IList<Model> modelList = new List<Model>();
            foreach (Model model in inf.ModelList)
            {
                IList<TargetOsVersion> osVersionList = new List<TargetOsVersion>();
                foreach (TargetOsVersion osVersion in model.OsVersionList)
                {
                    if (osVersion.DeviceList.Count <= 0) continue;
                    osVersionList.Add(osVersion);
                }
                model.OsVersionList = osVersionList;
                if (model.OsVersionList.Count <= 0) continue;
                modelList.Add(model);
            }
            inf.ModelList = modelList;
        }

        private void ReadInfover(Inf inf, InfParser infParser)
        {
            inf.Signature = infParser.GetString("version", "Signature");
            inf.Class = infParser.GetString("version", "Class");
            inf.ClassGUID = infParser.GetString("version", "ClassGUID");
            inf.Provider = infParser.GetString("version", "Provider");
            inf.DriverVer = infParser.GetString("version", "DriverVer");

        	// DriverVer holds a date, then an optional version after a comma, e.g.
        	// "06/21/2006,5.1.2600.0" gives date "06/21/2006" and version "5.1.2600.0"; with no
        	// comma the version is empty.
        	string[] driverVerSplit = inf.DriverVer.Split(',');
            inf.RawDriverDate = driverVerSplit[0].Trim();
            inf.RawDriverVersion = driverVerSplit.Length>1?driverVerSplit[1].Trim():string.Empty;

            if (inf.RawDriverVersion.StartsWith("%"))
            {
                // A version written as a string token such as "%DrvVer%" has its first and last
                // characters stripped, giving "DrvVer", and is looked up in the Strings section.
                inf.RawDriverVersion = infParser.GetString("Strings", inf.RawDriverVersion.Substring(1, inf.RawDriverVersion.Length - 2));
            }

            // Each known platform extension maps to its own key in the Version section; only keys
            // with a non-empty file name add a CatalogFile.
            foreach (string platformExtension in CatalogFile.PlatformExtensionList)
            {
                string entry = CatalogFile.GetKeyInINF(platformExtension);
                string catalogFileName = infParser.GetString("version", entry);
                if (!string.IsNullOrEmpty(catalogFileName))
                {
                    inf.CatalogFileList.Add(new CatalogFile(platformExtension, catalogFileName));
                }
            }
        }

        private void ReadModel(Inf inf, InfParser infParser)
        {
            using (StringReader reader = new StringReader(infParser.GetSectionContent("Manufacturer")))
            {
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    string[] lineValues = null;
                    // A normal line reads "name = ModelSection, NTx86, NTamd64.6.1"; the text
                    // after the first '=' is split on commas, and any text after a second '=' is
                    // dropped.
                    if (line.Contains("="))
                    {
                        lineValues = line.Split('=')[1].Split(',');
                    }
                    else
                    {
                        lineValues = line.Split(',');  // 兼容错误的文件格式。(如 i386_digicamerav1.inf)
                    }
                    Model model = new Model();
                    // The first field becomes the model name, i.e. the base name of its model
                    // sections; every later field is an OS decoration.
                    model.Name = infParser.ConvertTextToString(infParser.GetValueFromStringsSections(infParser.GetValueNoSpecialSymbols(lineValues[0])));
                    // The parser decides whether the model also gets an undecorated
                    // TargetOsVersion, which adds nothing beyond the model itself.
                    if (infParser.IsNeedAddOSVersion(model.Name))
                    {
                        model.OsVersionList.Add(new TargetOsVersion(model));
                    }
                    if (lineValues.Length > 1)
                    {
                        for (int i = 1; i < lineValues.Length; i++)
                        {
                            TargetOsVersion osVersion = new TargetOsVersion(model);
                            osVersion.RawText = infParser.GetValueNoSpecialSymbols(lineValues[i]);
                            // An empty decoration is still added below, with only RawText set.
                            if (!string.IsNullOrEmpty(osVersion.RawText))
                            {
                                // E.g. "NTamd64.6.1" splits into "NTamd64", "6", "1", giving
                                // architecture "amd64", major "6", minor "1".
                                string[] osTextSplit = osVersion.RawText.Split('.');
                                string rawArchi = osTextSplit[0].Trim();
                                string rawOsMajorVersion = string.Empty;
                                string rawOsMinorVersion = string.Empty;

                                if (rawArchi.StartsWith("NT", System.StringComparison.OrdinalIgnoreCase))
                                {
                                    rawArchi = rawArchi.Substring(2);
                                }
                                rawArchi = rawArchi.ToLower();
                                // A bare "NT" decoration leaves nothing after stripping the
                                // prefix, so it falls back to the default architecture.
                                if (rawArchi == string.Empty)
                                {
                                    rawArchi = TargetOsVersion.DefaultArchitecture;
                                }

                                if (osTextSplit.Length > 1)
                                {
                                    rawOsMajorVersion = osTextSplit[1];
                                }
                                if (osTextSplit.Length > 2)
                                {
                                    rawOsMinorVersion = osTextSplit[2];
                                }
                                osVersion.Architecture = rawArchi;
                                osVersion.OSMajorVersion = rawOsMajorVersion;
                                osVersion.OSMinorVersion = rawOsMinorVersion;
                                // The combined name is built from the three normalised parts
                                // rather than from the raw text.
                                osVersion.Name = TargetOsVersion.CombTargetOsVersion(osVersion.Architecture, osVersion.OSMajorVersion, osVersion.OSMinorVersion);
                            }

                            model.OsVersionList.Add(osVersion);
                        }
                    }

                    inf.ModelList.Add(model);
                }
            }
        }

        private void ReadTargetOsVersion(Inf inf, InfParser infParser)
        {
            foreach (Model model in inf.ModelList)
            {
                foreach (TargetOsVersion osVersion in model.OsVersionList)
                {
                    // Each OS version names its own decorated model section; a missing or empty
                    // section adds no devices.
                    string deviceSectionContent = infParser.GetSectionContent(osVersion.GetModelSectionName());

                    if (string.IsNullOrEmpty(deviceSectionContent)) continue;

                    using (StringReader deviceSectionReader = new StringReader(deviceSectionContent))
                    {
                        for (string deviceLine = deviceSectionReader.ReadLine(); deviceLine != null; deviceLine = deviceSectionReader.ReadLine())
                        {
                            // The first line without '=' ends reading of the whole section, not
                            // just that line.
                            if (!deviceLine.Contains("=")) break;

                            // A device line reads "%Desc% = InstallSection, HardwareId, CompatId1,
                            // CompatId2 ; comment".
                            string[] lineValue = deviceLine.Split('=');
                            Device device = new Device();
                            try
                            {
                                device.DeviceDesc = infParser.ConvertTextToString(infParser.GetValueFromStringsSections(lineValue[0].Trim()));
                            }
                            catch (System.ArgumentOutOfRangeException)
                            {
                                // A description the parser cannot resolve skips only this device
                                // line.
                                continue;
                            }
                            // Every field starts empty so a short line still leaves no nulls.
                            device.InstallSection = string.Empty;
                            device.HardwareId = string.Empty;
                            device.CompatibleId = string.Empty;
                            device.Comment = string.Empty;

                            string[] value = lineValue[1].Split(';');

                            if (value.Length > 1)
                            {
                                // Text after the first ';' becomes the comment; any later ';'
                                // parts are ignored.
                                device.Comment = infParser.GetValueFromStringsSections(value[1].Trim());
                            }

                            string[] deviceValues = value[0].Split(',');
                            device.InstallSection = infParser.GetValueFromStringsSections(deviceValues[0].Trim());
                            if (deviceValues.Length > 1)
                            {
                                device.HardwareId = infParser.GetValueFromStringsSections(deviceValues[1].Trim());
                            }
                            if (deviceValues.Length > 2)
                            {
                                for (int i = 2; i < deviceValues.Length; i++)
                                {
                                    // Every ID after the hardware ID is appended with a trailing
                                    // separator, e.g. "A, B, C, D" gives CompatibleId "C, D, ".
                                    device.CompatibleId += infParser.GetValueFromStringsSections(deviceValues[i].Trim()) + ", ";
                                }
                            }
                            osVersion.DeviceList.Add(device);
                        }
                    }

                }
            }
        }

    }
}

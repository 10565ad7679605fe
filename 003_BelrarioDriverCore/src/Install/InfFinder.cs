/*
 * Chooses, from the INFs of one driver package, the one that best fits a device on a given OS
 * version and architecture. FindBestMatchInf wraps every Inf in a MatchInf and then narrows the
 * shared matchInfs list in a fixed order. It drops INFs whose catalog OS attributes rule out this
 * OS, then INFs with no model usable on this OS, then ranks the rest by how the device's hardware
 * and compatible IDs match INF device entries. Finally it keeps the lowest rank, then the newest
 * date, then the highest version. Each step only removes entries, and a step that leaves the list
 * empty ends the search with null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Belrario.Driver.Core.Domain;

namespace Belrario.Driver.Core.Install
{
    public class InfFinder
    {
        /// <summary>
        /// Package whose InfList supplies the candidates; it is fixed for the finder's lifetime.
        /// </summary>
        private DriverPackage driverPackage;

        /// <summary>
        /// Working candidate list, rebuilt at the start of each FindBestMatchInf call and shrunk in
        /// place by every filter and ranking step, so those private steps only make sense in the
        /// order FindBestMatchInf calls them.
        /// </summary>
        private IList<MatchInf> matchInfs;

        /// <summary>
        /// Version 6.1, compared in FilterByCatalog with the Version == operator, which also
        /// compares build and revision, so only a 6.1 without build or revision equals it.
        /// </summary>
        private static readonly Version windows7Version;
        
        static InfFinder()
        {
            windows7Version = new Version(6, 1);
        }
        
        public InfFinder(DriverPackage driverPack)
        {
            driverPackage = driverPack;
        }

        /// <summary>
        /// Returns the first Inf still left after all steps, or null when a step removes every
        /// candidate. Ranking also writes into each matched Inf's MatchDevices and sets
        /// InstallSectionName on its MatchInf, and building each MatchInf replaces the Inf's
        /// MatchInf link, so calling this again for another device changes state on the same Inf
        /// objects.
        /// </summary>
        public Inf FindBestMatchInf(IDictionary<string, Inf> uniqueInfs, Domain.Device device, OsVersion osVersion)
        {
            // Reset on every call, so results of an earlier call are discarded.
            matchInfs = new List<MatchInf>();
            foreach (Inf value in driverPackage.InfList)
            {
                matchInfs.Add(new MatchInf(value));
            }
            // Example: on 6.3, an INF whose catalog lists only 10.0 for the architecture is
            // removed here, and no later step ranks it.
            FilterByCatalog(osVersion);
            if (matchInfs.Count == 0)
            {
                return null;
            }
            FilterByModels(osVersion);
            if (matchInfs.Count == 0)
            {
                return null;
            }
            RankByDevice(uniqueInfs, device, osVersion);
            if (matchInfs.Count == 0)
            {
                return null;
            }
            // After ranking, every survivor has Rank >= 0; ties left after all three tie-breaks
            // keep InfList order, so index 0 is the first of them in the package.
            SelectBest();
            if (matchInfs.Count == 0)
            {
                return null;
            }
            return matchInfs[0].Inf;
        }

        /// <summary>
        /// Removes INFs whose catalog rules out the running OS. When the architecture has no
        /// catalog file and the OS equals windows7Version, the INF is removed outright; in every
        /// other case the catalog's OS attribute list decides, and a null list keeps the INF. With
        /// a list, the INF survives only if some entry has the same major and a minor no higher
        /// than the system's: on 6.3, an entry of 6.1 or 6.3 keeps it, while 6.4 or 10.0 alone
        /// removes it.
        /// </summary>
        private void FilterByCatalog(OsVersion osVersion)
        {
            IList<MatchInf> list = new List<MatchInf>();
            foreach (MatchInf current in matchInfs)
            {
                if (current.Inf.GetCatalogFileForArchi(osVersion.Architecture) == null && osVersion.Version == windows7Version)
                {
                    list.Add(current);
                }
                else
                {
                    IList<Version> osAttrInCatalog = current.Inf.GetOsAttrInCatalog(osVersion.Architecture);
                    if (osAttrInCatalog != null)
                    {
                        bool supported = false;
                        foreach (Version catalogVersion in osAttrInCatalog)
                        {
                            if (catalogVersion.Major == osVersion.Version.Major && (catalogVersion.Minor == osVersion.Version.Minor || catalogVersion.Minor < osVersion.Version.Minor))
                            {
                                supported = true;
                                break;
                            }
                        }
                        if (!supported)
                        {
                            list.Add(current);
                        }
                    }
                }
            }
            // Removal happens after the scan because changing matchInfs inside the foreach above
            // would make its enumerator throw.
            using (IEnumerator<MatchInf> enumerator = list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    MatchInf item = enumerator.Current;
                    matchInfs.Remove(item);
                }
            }
        }

        /// <summary>
        /// Removes an INF when none of its models has a usable section for this OS, that is, when
        /// GetTargetOsVersions returns an empty list or one whose first entry IsEmpty. An INF with
        /// no models at all also meets the equal-count test (0 == 0) and is removed.
        /// </summary>
        private void FilterByModels(OsVersion osVersion)
        {
            IList<MatchInf> list = new List<MatchInf>();
            foreach (MatchInf current in matchInfs)
            {
                IList<Model> unsupportedModels = new List<Model>();
                foreach (Model model in current.Inf.ModelList)
                {
                    IList<TargetOsVersion> targetOsVersions = GetTargetOsVersions(current.Inf, model, osVersion);
                    if (targetOsVersions.Count == 0 || targetOsVersions[0].IsEmpty)
                    {
                        unsupportedModels.Add(model);
                    }
                }
                if (current.Inf.ModelList.Count == unsupportedModels.Count)
                {
                    list.Add(current);
                }
            }
            using (IEnumerator<MatchInf> enumerator = list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    MatchInf item = enumerator.Current;
                    matchInfs.Remove(item);
                }
            }
        }

        /// <summary>
        /// Fallback used by GetTargetOsVersions when nothing else matched. It returns sections for
        /// the same architecture that target an OS older than the running one, but only when the
        /// catalog's OS attributes include one with the same major and a minor no higher than the
        /// system's. A null attribute list gives an empty result here, whereas FilterByCatalog
        /// keeps such an INF. The result stays in OsVersionList order.
        /// </summary>
        private IList<TargetOsVersion> GetOlderTargetOsVersions(Inf inf, Model model, OsVersion osVersion)
        {
            IList<TargetOsVersion> list = new List<TargetOsVersion>();
            IList<Version> osAttrInCatalog = inf.GetOsAttrInCatalog(osVersion.Architecture);
            if (osAttrInCatalog == null)
            {
                return list;
            }
            bool supported = false;
            foreach (Version catalogVersion in osAttrInCatalog)
            {
                if (catalogVersion.Major == osVersion.Version.Major && (catalogVersion.Minor == osVersion.Version.Minor || catalogVersion.Minor < osVersion.Version.Minor))
                {
                    supported = true;
                    break;
                }
            }
            if (!supported)
            {
                return list;
            }
            using (IEnumerator<TargetOsVersion> enumerator = model.OsVersionList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    TargetOsVersion current = enumerator.Current;
                    // An empty Architecture counts as Architecture32, as in GetTargetOsVersions.
                    string architecture = string.IsNullOrEmpty(current.Architecture) ? TargetOsVersion.Architecture32 : current.Architecture;
                    if (!string.IsNullOrEmpty(current.OSMajorVersion) && !string.IsNullOrEmpty(current.OSMinorVersion))
                    {
                        // Major and minor are joined into one number and parsed with the invariant
                        // culture, so the '.' separator works in any locale. On 6.3, a section for
                        // 6.1 gives 6.1 < 6.3 and is taken, while one for 6.3 is not. Only
                        // sections with both major and minor set reach this point.
                        float targetVersion = Convert.ToSingle(current.OSMajorVersion + "." + current.OSMinorVersion, CultureInfo.InvariantCulture);
                        float systemVersion = Convert.ToSingle(osVersion.Version.Major + "." + osVersion.Version.Minor, CultureInfo.InvariantCulture);
                        if (architecture.Equals(osVersion.Architecture) && targetVersion < systemVersion)
                        {
                            list.Add(current);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Builds the ordered list of one model's sections that can serve the running OS; callers
        /// read only element 0, so the order of the blocks below sets the priority. For the system
        /// architecture (an empty Architecture treated as Architecture32) it takes exact
        /// major.minor, then same major with a lower minor, then major-only sections, then sections
        /// with no major but a matching explicit architecture. Example on 6.3 with sections 6.1,
        /// 6.3, 6.2 and 6: the result is 6.3, 6.2, 6.1, 6. Non-numeric major or minor text makes
        /// Convert.ToInt32 throw FormatException.
        /// </summary>
        private IList<TargetOsVersion> GetTargetOsVersions(Inf inf, Model model, OsVersion osVersion)
        {
            IList<TargetOsVersion> list = new List<TargetOsVersion>();

            IEnumerator<TargetOsVersion> enumerator;

            using (enumerator = model.OsVersionList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    TargetOsVersion current = enumerator.Current;
                    string architecture = string.IsNullOrEmpty(current.Architecture) ? TargetOsVersion.Architecture32 : current.Architecture;
                    // Exact match: same architecture, major and minor.
                    if (!string.IsNullOrEmpty(current.OSMajorVersion) && !string.IsNullOrEmpty(current.OSMinorVersion) && architecture.Equals(osVersion.Architecture) && Convert.ToInt32(current.OSMajorVersion) == osVersion.Version.Major && Convert.ToInt32(current.OSMinorVersion) == osVersion.Version.Minor)
                    {
                        list.Add(current);
                    }
                }
            }

            List<TargetOsVersion> lowerMinorVersions = new List<TargetOsVersion>();
            using (enumerator = model.OsVersionList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    TargetOsVersion current = enumerator.Current;
                    string architecture = string.IsNullOrEmpty(current.Architecture) ? TargetOsVersion.Architecture32 : current.Architecture;
                    if (!string.IsNullOrEmpty(current.OSMajorVersion) && !string.IsNullOrEmpty(current.OSMinorVersion) && architecture.Equals(osVersion.Architecture) && Convert.ToInt32(current.OSMajorVersion) == osVersion.Version.Major && Convert.ToInt32(current.OSMinorVersion) < osVersion.Version.Minor)
                    {
                        lowerMinorVersions.Add(current);
                    }
                }
            }
            // The nearest lower minor comes first.
            foreach (TargetOsVersion item in lowerMinorVersions.OrderByDescending(t => Convert.ToInt32(t.OSMinorVersion)))
            {
                list.Add(item);
            }

            using (enumerator = model.OsVersionList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    TargetOsVersion current = enumerator.Current;
                    string architecture = string.IsNullOrEmpty(current.Architecture) ? TargetOsVersion.Architecture32 : current.Architecture;
                    // A section giving a major but no minor matches any minor of that major.
                    if (!string.IsNullOrEmpty(current.OSMajorVersion) && string.IsNullOrEmpty(current.OSMinorVersion) && architecture.Equals(osVersion.Architecture) && Convert.ToInt32(current.OSMajorVersion) == osVersion.Version.Major)
                    {
                        list.Add(current);
                    }
                }
            }

            using (enumerator = model.OsVersionList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    TargetOsVersion current = enumerator.Current;
                    // Unlike the loops above, this one does not default an empty architecture, so
                    // a section with no Architecture is not taken here.
                    if (string.IsNullOrEmpty(current.OSMajorVersion) && osVersion.Architecture.Equals(current.Architecture))
                    {
                        list.Add(current);
                    }
                }
            }

            // For Architecture64, the generic sections below are not considered, and an empty list
            // falls straight to GetOlderTargetOsVersions.
            if (osVersion.Architecture.Equals(TargetOsVersion.Architecture64))
            {
                if (list.Count == 0)
                {
                    list = GetOlderTargetOsVersions(inf, model, osVersion);
                }
                return list;
            }

            // For other architectures, sections whose raw text is 'nt' and then sections with no
            // raw text are appended as the lowest-priority matches.
            using (enumerator = model.OsVersionList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    TargetOsVersion current = enumerator.Current;
                    // A null RawText does not match here.
                    if (string.Equals(current.RawText, "nt", StringComparison.OrdinalIgnoreCase))
                    {
                        list.Add(current);
                    }
                }
            }

            using (enumerator = model.OsVersionList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    TargetOsVersion current = enumerator.Current;
                    if (string.IsNullOrEmpty(current.RawText))
                    {
                        list.Add(current);
                    }
                }
            }

            // GetOlderTargetOsVersions runs only when every block above found nothing.
            if (list.Count == 0)
            {
                list = GetOlderTargetOsVersions(inf, model, osVersion);
            }
            return list;
        }

        /// <summary>
        /// Gives each remaining candidate a rank from the first of four passes that finds a match.
        /// The passes compare device hardware IDs to INF hardware IDs, device hardware IDs to INF
        /// compatible IDs, device compatible IDs to INF hardware IDs, and device compatible IDs to
        /// INF compatible IDs. Candidates still at -1 after all four are removed.
        /// </summary>
        private void RankByDevice(IDictionary<string, Inf> uniqueInfs, Domain.Device device, OsVersion osVersion)
        {
            IList<MatchInf> list = new List<MatchInf>();
            foreach (MatchInf current in matchInfs)
            {
                // -1 marks a candidate that has not matched yet; each later pass runs only while
                // it holds, so the earliest matching pass sets the rank.
                current.Rank = -1;
                MatchHardwareId(current, device, osVersion);
                if (current.Rank == -1)
                {
                    MatchHardwareIdToCompatibleId(current, device, osVersion);
                }
                if (current.Rank == -1)
                {
                    MatchCompatibleIdToHardwareId(current, device, osVersion);
                }
                if (current.Rank == -1)
                {
                    MatchCompatibleId(current, device, osVersion);
                }
                if (current.Rank == -1)
                {
                    list.Add(current);
                }
            }
            foreach (MatchInf item in list)
            {
                matchInfs.Remove(item);
            }
        }

        /// <summary>
        /// The rank is baseRank plus the index of the first device hardware ID that equals
        /// (ignoring case, with the INF side trimmed) a HardwareId in the first section
        /// GetTargetOsVersions returns for some model. baseRank adds 32768 for an INF without
        /// catalog files, placing it after cataloged INFs whose rank stays below 32768. Example: a
        /// cataloged INF matching the device's second hardware ID gets 0 + 1 = 1.
        /// </summary>
        private void MatchHardwareId(MatchInf matchInf, Domain.Device device, OsVersion osVersion)
        {
            int baseRank = (matchInf.Inf.CatalogFileList.Count > 0) ? 0 : 32768;
            int idRank = 0;
            foreach (string hardwareId in device.HardwareIdArray)
            {
                foreach (Model model in matchInf.Inf.ModelList)
                {
                    IList<TargetOsVersion> list = GetTargetOsVersions(matchInf.Inf, model, osVersion);
                    if (list.Count != 0 && !list[0].IsEmpty)
                    {
                        foreach (Device infDevice in list[0].DeviceList)
                        {
                            if (hardwareId.Equals(infDevice.HardwareId.Trim(), StringComparison.OrdinalIgnoreCase))
                            {
                                // A match also records the INF's install section and registers the
                                // device in MatchDevices under the upper-cased ID; an existing key
                                // is left alone, so the first device recorded for an ID stays.
                                matchInf.Rank = baseRank + idRank;
                                matchInf.InstallSectionName = infDevice.InstallSection;
                                if (!matchInf.Inf.MatchDevices.ContainsKey(hardwareId.ToUpper()))
                                {
                                    matchInf.Inf.MatchDevices.Add(hardwareId.ToUpper(), device);
                                }
                                // Returning here stops at the first match, so later IDs and models
                                // cannot change the rank.
                                return;
                            }
                        }
                    }
                }
                // The index grows once for each device hardware ID searched without a match.
                idRank++;
            }
        }

        /// <summary>
        /// Same search as MatchHardwareId, but against each INF device's CompatibleId list,
        /// starting at 4096 so that it ranks after direct hardware ID matches in the same base
        /// band.
        /// </summary>
        private void MatchHardwareIdToCompatibleId(MatchInf matchInf, Domain.Device device, OsVersion osVersion)
        {
            int baseRank = (matchInf.Inf.CatalogFileList.Count > 0) ? 0 : 32768;
            int idRank = 4096;

            foreach (string hardwareId in device.HardwareIdArray)
            {
                foreach (Model model in matchInf.Inf.ModelList)
                {
                    IList<TargetOsVersion> list = GetTargetOsVersions(matchInf.Inf, model, osVersion);
                    if (list.Count != 0 && !list[0].IsEmpty)
                    {
                        foreach (Device infDevice in list[0].DeviceList)
                        {
                            // Empty lists and a lone comma are skipped.
                            if (!string.IsNullOrEmpty(infDevice.CompatibleId) && infDevice.CompatibleId.Trim() != ",")
                            {
                                string text = infDevice.CompatibleId.Trim();
                                // The trimmed list loses its last character before splitting, so
                                // 'ID1,ID2,' yields ID1 and ID2.
                                text = text.Substring(0, text.Length - 1);
                                string[] array = text.Split(',');
                                for (int i = 0; i < array.Length; i++)
                                {
                                    string value = array[i];

                                    if (hardwareId.Equals(value.Trim(), StringComparison.OrdinalIgnoreCase))
                                    {
                                        matchInf.Rank = baseRank + idRank;
                                        if (!matchInf.Inf.MatchDevices.ContainsKey(hardwareId.ToUpper()))
                                        {
                                            matchInf.Inf.MatchDevices.Add(hardwareId.ToUpper(), device);
                                        }
                                        matchInf.InstallSectionName = infDevice.InstallSection;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                idRank++;
            }
        }

        /// <summary>
        /// Device compatible IDs against INF hardware IDs, starting at 8192; for an INF without
        /// catalog files, a match on the device's first compatible ID gives 32768 + 8192 = 40960.
        /// </summary>
        private void MatchCompatibleIdToHardwareId(MatchInf matchInf, Domain.Device device, OsVersion osVersion)
        {
            int baseRank = (matchInf.Inf.CatalogFileList.Count > 0) ? 0 : 32768;
            int idRank = 8192;
            foreach (string compatibleId in device.CompatibleIds)
            {
                foreach (Model model in matchInf.Inf.ModelList)
                {
                    IList<TargetOsVersion> list = GetTargetOsVersions(matchInf.Inf, model, osVersion);
                    if (list.Count != 0 && !list[0].IsEmpty)
                    {
                        foreach (Device infDevice in list[0].DeviceList)
                        {
                            if (compatibleId.Equals(infDevice.HardwareId.Trim(), StringComparison.OrdinalIgnoreCase))
                            {
                                matchInf.Rank = baseRank + idRank;
                                if (!matchInf.Inf.MatchDevices.ContainsKey(compatibleId.ToUpper()))
                                {
                                    matchInf.Inf.MatchDevices.Add(compatibleId.ToUpper(), device);
                                }
                                matchInf.InstallSectionName = infDevice.InstallSection;
                                return;
                            }
                        }
                    }
                }
                idRank++;
            }
        }

        /// <summary>
        /// Last pass: device compatible IDs against INF compatible ID lists, parsed as in
        /// MatchHardwareIdToCompatibleId, starting at 12288.
        /// </summary>
        private void MatchCompatibleId(MatchInf matchInf, Domain.Device device, OsVersion osVersion)
        {
            int baseRank = (matchInf.Inf.CatalogFileList.Count > 0) ? 0 : 32768;
            int idRank = 12288;

            foreach (string compatibleId in device.CompatibleIds)
            {
                foreach (Model model in matchInf.Inf.ModelList)
                {
                    IList<TargetOsVersion> list = GetTargetOsVersions(matchInf.Inf, model, osVersion);
                    if (list.Count != 0 && !list[0].IsEmpty)
                    {
                        foreach (Device infDevice in list[0].DeviceList)
                        {
                            if (!string.IsNullOrEmpty(infDevice.CompatibleId) && infDevice.CompatibleId.Trim() != ",")
                            {
                                string text = infDevice.CompatibleId.Trim();
                                text = text.Substring(0, text.Length - 1);
                                string[] array = text.Split(',');
                                for (int i = 0; i < array.Length; i++)
                                {
                                    string value = array[i];

                                    if (compatibleId.Equals(value.Trim(), StringComparison.OrdinalIgnoreCase))
                                    {
                                        matchInf.Rank = baseRank + idRank;
                                        if (!matchInf.Inf.MatchDevices.ContainsKey(compatibleId.ToUpper()))
                                        {
                                            matchInf.Inf.MatchDevices.Add(compatibleId.ToUpper(), device);
                                        }
                                        matchInf.InstallSectionName = infDevice.InstallSection;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                idRank++;
            }
        }

        /// <summary>
        /// Narrows to the best rank, then breaks ties by driver date and then by driver version;
        /// each tie-break runs only while more than one candidate remains.
        /// </summary>
        private void SelectBest()
        {
            KeepLowestRank();
            if (matchInfs.Count > 1)
            {
                KeepNewestDate();
            }
            if (matchInfs.Count > 1)
            {
                KeepHighestVersion();
            }
        }

        /// <summary>
        /// Keeps every candidate tied for the lowest rank; when a lower rank appears, the whole
        /// current best group moves to rejected. Example: ranks 5, 3, 3, 7 leave the two 3s, and 5
        /// and 7 are removed.
        /// </summary>
        private void KeepLowestRank()
        {
            List<MatchInf> best = new List<MatchInf>();
            List<MatchInf> rejected = new List<MatchInf>();
            foreach (MatchInf current in matchInfs)
            {
                if (best.Count == 0)
                {
                    best.Add(current);
                }
                else
                {
                    if (current.Rank < best[0].Rank)
                    {
                        rejected.AddRange(best);
                        best.Clear();
                        best.Add(current);
                    }
                    else
                    {
                        if (current.Rank == best[0].Rank)
                        {
                            best.Add(current);
                        }
                        else
                        {
                            rejected.Add(current);
                        }
                    }
                }
            }
            foreach (MatchInf item in rejected)
            {
                matchInfs.Remove(item);
            }
        }

        /// <summary>
        /// Same single-pass scheme as KeepLowestRank, keeping all candidates tied for the latest
        /// DriverDate as compared by its &gt; and == operators.
        /// </summary>
        private void KeepNewestDate()
        {
            List<MatchInf> best = new List<MatchInf>();
            List<MatchInf> rejected = new List<MatchInf>();
            foreach (MatchInf current in matchInfs)
            {
                if (best.Count == 0)
                {
                    best.Add(current);
                }
                else
                {
                    if (current.Inf.DriverDate > best[0].Inf.DriverDate)
                    {
                        rejected.AddRange(best);
                        best.Clear();
                        best.Add(current);
                    }
                    else
                    {
                        if (current.Inf.DriverDate == best[0].Inf.DriverDate)
                        {
                            best.Add(current);
                        }
                        else
                        {
                            rejected.Add(current);
                        }
                    }
                }
            }
            foreach (MatchInf item in rejected)
            {
                matchInfs.Remove(item);
            }
        }

        /// <summary>
        /// Same scheme again for the highest DriverVersion; any tie left here is settled by list
        /// order in FindBestMatchInf.
        /// </summary>
        private void KeepHighestVersion()
        {
            List<MatchInf> best = new List<MatchInf>();
            List<MatchInf> rejected = new List<MatchInf>();
            foreach (MatchInf current in matchInfs)
            {
                if (best.Count == 0)
                {
                    best.Add(current);
                }
                else
                {
                    if (current.Inf.DriverVersion > best[0].Inf.DriverVersion)
                    {
                        rejected.AddRange(best);
                        best.Clear();
                        best.Add(current);
                    }
                    else
                    {
                        if (current.Inf.DriverVersion == best[0].Inf.DriverVersion)
                        {
                            best.Add(current);
                        }
                        else
                        {
                            rejected.Add(current);
                        }
                    }
                }
            }
            foreach (MatchInf item in rejected)
            {
                matchInfs.Remove(item);
            }
        }
    }
}

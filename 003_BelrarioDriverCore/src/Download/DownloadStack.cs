/*
 * Keeps a dictionary of tracked downloads keyed by local path, in a shared instance created on
 * first use. Keys are lowercased on every add, lookup, cancel and remove, so paths that differ
 * only in case count as the same download. A download is added, may be marked cancelled, and is
 * removed when done. CanceledForStackItem treats an empty stack as everything cancelled.
 */
using System;
using System.Collections.Generic;

namespace Belrario.Driver.Core.Download
{
    public class DownloadStack
    {
        private static DownloadStack downloadStack;
        private IDictionary<string, DownloadStackItem> downloadStackItemDictionary;

        /// <summary>
        /// Created on the first call. The constructor is public, so other instances can exist
        /// alongside this one.
        /// </summary>
        public static DownloadStack GetInstance()
        {
            if (downloadStack == null)
            {
                downloadStack = new DownloadStack();
            }
            return downloadStack;
        }

        public DownloadStack()
        {
            downloadStackItemDictionary = new Dictionary<string, DownloadStackItem>();
        }

        public bool ContainsDriverFileWithDownloadPath(string DownloadPath)
        {
            return downloadStackItemDictionary.ContainsKey(DownloadPath.ToLower());
        }

        /// <summary>
        /// A duplicate path is ignored, and the first item with its original casing in
        /// LocalFilePath stays in place.
        /// </summary>
        public void AddItemWithDownloadPath(string DownloadPath)
        {
            if (!ContainsDriverFileWithDownloadPath(DownloadPath))
            {
                DownloadStackItem item = new DownloadStackItem();
                item.LocalFilePath = DownloadPath;
                item.Canceled = false;
                downloadStackItemDictionary.Add(DownloadPath.ToLower(), item);
            }
        }

        public void RemoveItemWithDownloadPath(string DownloadPath)
        {
            if (ContainsDriverFileWithDownloadPath(DownloadPath))
            {
                downloadStackItemDictionary.Remove(DownloadPath.ToLower());
            }
        }

        /// <summary>
        /// An unknown path does nothing.
        /// </summary>
        public void CancelStackItem(string DownloadPath)
        {
            if (ContainsDriverFileWithDownloadPath(DownloadPath))
            {
                downloadStackItemDictionary[DownloadPath.ToLower()].Canceled = true;
            }
        }

        /// <summary>
        /// An empty stack returns true for any path. Otherwise an untracked path returns false, and
        /// a tracked one returns its Canceled flag.
        /// </summary>
        public bool CanceledForStackItem(string downloadPath)
        {
            if (downloadStackItemDictionary.Count == 0)
            {
                return true;
            }
            if (!downloadStackItemDictionary.ContainsKey(downloadPath.ToLower()))
            {
                return false;
            }
            return downloadStackItemDictionary[downloadPath.ToLower()].Canceled;
        }
    }
}

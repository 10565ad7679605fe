/*
 * Marks one driver view model in a collection as the first item, recomputing the flag whenever the
 * collection reports an add, remove or replace change. It is meant to be called from a
 * CollectionChanged handler that passes the collection as sender, together with the end of the
 * collection that should carry the flag.
 */
using DriverEasyWPF.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace DriverEasyWPF.Utils
{
    public class Functions
    {
        /// <summary>
        /// Passes false for both flags, so the flag goes to the collection's own first or last item
        /// without any reordering.
        /// </summary>
        public static void DriverViewModelList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e, DriverEasyWPF.Models.ItemPosition itemPosition)
        {
            DriverViewModelList_CollectionChanged(sender, e, itemPosition, false, false);
        }
        public static void DriverViewModelList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e, DriverEasyWPF.Models.ItemPosition itemPosition, bool needOrderByDescending, bool needRemoveTheSameItem)
        {
            ObservableCollection<DriverViewModel> driverViewModelCollection = sender as ObservableCollection<DriverViewModel>;
            System.Collections.Specialized.NotifyCollectionChangedAction action = e.Action;

            // A sender that is not an ObservableCollection<DriverViewModel>, or an empty
            // collection, leaves every flag untouched. This also keeps First() and Last() from
            // throwing on an empty sequence.
            if (driverViewModelCollection != null && driverViewModelCollection.Count >= 1)
            {
                // Move and Reset changes return early, so after a reset the flags keep their old
                // values.
                if (action != System.Collections.Specialized.NotifyCollectionChangedAction.Add
                    && action != System.Collections.Specialized.NotifyCollectionChangedAction.Remove
                    && action != System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
                {
                    return;
                }

                // Clearing all flags first ensures that at most one item stays marked after the
                // step below.
                foreach (var driverItem in driverViewModelCollection) driverItem.IsFirstItem = false;


                System.Collections.Generic.IEnumerable<DriverViewModel> orderedDrivers = driverViewModelCollection;
                if (needOrderByDescending)
                {
                    // Sorting only chooses which item gets the flag; the collection keeps its own
                    // order. Each item needs at least one entry in InsideDeviceViewModelList, or
                    // the [0] index throws.
                    orderedDrivers = driverViewModelCollection.OrderByDescending(driverViewModel => driverViewModel.InsideDeviceViewModelList[0].Desc);
                }

                // Any position other than First marks the last item. With descending order and
                // First, the item with the greatest Desc is marked.
                if (itemPosition.Equals(DriverEasyWPF.Models.ItemPosition.First))
                {
                    orderedDrivers.First().IsFirstItem = true;
                }
                else
                {
                    orderedDrivers.Last().IsFirstItem = true;
                }
            }
        }
    }
}

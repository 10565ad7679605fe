// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// ManagementObjectCollection: the objects a query returned, walked with foreach or, as
// RestorePointer.TodayHasExists does, with its ManagementObjectEnumerator in a using block.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementBaseObject> items;

        internal ManagementObjectCollection(List<ManagementBaseObject> items)
        {
            this.items = items;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(items);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private readonly List<ManagementBaseObject> items;
            private int index = -1;

            internal ManagementObjectEnumerator(List<ManagementBaseObject> items)
            {
                this.items = items;
            }

            public ManagementBaseObject Current
            {
                get
                {
                    if (index < 0 || index >= items.Count)
                    {
                        throw new InvalidOperationException("The enumerator is not on an object.");
                    }
                    return items[index];
                }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                if (index < items.Count)
                {
                    index++;
                }
                return index < items.Count;
            }

            void IEnumerator.Reset()
            {
                index = -1;
            }

            public void Dispose()
            {
            }
        }
    }
}

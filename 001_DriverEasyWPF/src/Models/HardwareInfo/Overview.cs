/*
 * Holds one summary string per hardware category, such as the processor, memory and disks. The
 * setters only store values and raise no change notifications, so values set after a view binds to
 * the object are not pushed to that view.
 */
using System;

namespace DriverEasyWPF.Models.HardwareInfo
{
    public class Overview
    {
        private string _machine;
        public string Machine
        {
            get { return _machine; }
            set { _machine = value; }
        }

        private string _operationSystem;
        public string OperationSystem
        {
            get { return _operationSystem; }
            set { _operationSystem = value; }
        }

        /// <summary>
        /// This Memory is a single summary string, separate from the detailed Memory class in the
        /// same namespace. Inside this class the name refers to the property.
        /// </summary>
        private string _memory;
        public string Memory
        {
            get { return _memory; }
            set { _memory = value; }
        }

        private string _processor;
        public string Processor
        {
            get { return _processor; }
            set { _processor = value; }
        }

        private string _motherboard;
        public string Motherboard
        {
            get { return _motherboard; }
            set { _motherboard = value; }
        }

        private string _videoCard;
        public string VideoCard
        {
            get { return _videoCard; }
            set { _videoCard = value; }
        }

        /// <summary>
        /// Monitors, HardDisks and NetworkCards each hold one string even when several devices
        /// exist, so whoever sets them has to combine several devices into one text.
        /// </summary>
        private string _monitors;
        public string Monitors
        {
            get { return _monitors; }
            set { _monitors = value; }
        }

        private string _hardDisks;
        public string HardDisks
        {
            get { return _hardDisks; }
            set { _hardDisks = value; }
        }

        private string _networkCards;
        public string NetworkCards
        {
            get { return _networkCards; }
            set { _networkCards = value; }
        }

        /// <summary>
        /// All fields start null.
        /// </summary>
        public Overview()
        {
        }
    }
}

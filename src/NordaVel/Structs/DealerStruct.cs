/*
 * Describes one dealer for data binding. Four public fields hold the name, buy value, index and
 * total tips, and each matching property setter stores its value, then raises PropertyChanged with
 * the property's name. Writing an m_ field directly changes the value without any event, so bound
 * views see only changes made through the properties.
 */
using System;
using System.ComponentModel;

namespace NordaVel.Structs
{
    public class DealerStruct : INotifyPropertyChanged
    {
        public string m_dealerName;
        public string m_buyVal;
        public int m_index;
        public long m_totalTips;

        /// <summary>
        /// Name and buy value start as empty strings rather than null; index and total tips keep
        /// their default of zero.
        /// </summary>
        public DealerStruct()
        {
            this.m_dealerName = string.Empty;
            this.m_buyVal = string.Empty;
        }

        public string DealerName
        {
            get
            {
                return m_dealerName;    
            }
            set
            {
                m_dealerName = value;
                NotifyPropertyChanged("DealerName");
            }
        }

        public string BuyValue
        {
            get
            {
                return m_buyVal;
            }
            set
            {
                m_buyVal = value;
                NotifyPropertyChanged("BuyValue");
            }
        }

        public int Index
        {
            get
            {
                return m_index;
            }
            set
            {
                m_index = value;
                NotifyPropertyChanged("Index");
            }
        }

        public long TotalTips
        {
            get
            {
                return m_totalTips;
            }
            set
            {
                m_totalTips = value;
                NotifyPropertyChanged("TotalTips");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        // Raises the PropertyChanged event
        protected void NotifyPropertyChanged(string propertyName)
        {
            // The delegate is copied into a local first so the null check and the call use the
            // same subscriber list; with no subscribers nothing is raised.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace P2ADataLinq.LicenseSvc {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Dashboard", Namespace="http://schemas.datacontract.org/2004/07/P2ALicMgr")]
    [System.SerializableAttribute()]
    public class Dashboard : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AllTimeSalesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AllTimeTrialsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MonthActivationsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MonthSalesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MonthTrialsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TodayActivationsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TodaySalesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TodayTrialsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int WeekActivationsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int WeekSalesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int WeekTrialsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int YesterdayActivationsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int YesterdaySalesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int YesterdayTrialsField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AllTimeSales {
            get {
                return this.AllTimeSalesField;
            }
            set {
                if ((this.AllTimeSalesField.Equals(value) != true)) {
                    this.AllTimeSalesField = value;
                    this.RaisePropertyChanged("AllTimeSales");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AllTimeTrials {
            get {
                return this.AllTimeTrialsField;
            }
            set {
                if ((this.AllTimeTrialsField.Equals(value) != true)) {
                    this.AllTimeTrialsField = value;
                    this.RaisePropertyChanged("AllTimeTrials");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MonthActivations {
            get {
                return this.MonthActivationsField;
            }
            set {
                if ((this.MonthActivationsField.Equals(value) != true)) {
                    this.MonthActivationsField = value;
                    this.RaisePropertyChanged("MonthActivations");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MonthSales {
            get {
                return this.MonthSalesField;
            }
            set {
                if ((this.MonthSalesField.Equals(value) != true)) {
                    this.MonthSalesField = value;
                    this.RaisePropertyChanged("MonthSales");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MonthTrials {
            get {
                return this.MonthTrialsField;
            }
            set {
                if ((this.MonthTrialsField.Equals(value) != true)) {
                    this.MonthTrialsField = value;
                    this.RaisePropertyChanged("MonthTrials");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TodayActivations {
            get {
                return this.TodayActivationsField;
            }
            set {
                if ((this.TodayActivationsField.Equals(value) != true)) {
                    this.TodayActivationsField = value;
                    this.RaisePropertyChanged("TodayActivations");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TodaySales {
            get {
                return this.TodaySalesField;
            }
            set {
                if ((this.TodaySalesField.Equals(value) != true)) {
                    this.TodaySalesField = value;
                    this.RaisePropertyChanged("TodaySales");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TodayTrials {
            get {
                return this.TodayTrialsField;
            }
            set {
                if ((this.TodayTrialsField.Equals(value) != true)) {
                    this.TodayTrialsField = value;
                    this.RaisePropertyChanged("TodayTrials");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int WeekActivations {
            get {
                return this.WeekActivationsField;
            }
            set {
                if ((this.WeekActivationsField.Equals(value) != true)) {
                    this.WeekActivationsField = value;
                    this.RaisePropertyChanged("WeekActivations");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int WeekSales {
            get {
                return this.WeekSalesField;
            }
            set {
                if ((this.WeekSalesField.Equals(value) != true)) {
                    this.WeekSalesField = value;
                    this.RaisePropertyChanged("WeekSales");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int WeekTrials {
            get {
                return this.WeekTrialsField;
            }
            set {
                if ((this.WeekTrialsField.Equals(value) != true)) {
                    this.WeekTrialsField = value;
                    this.RaisePropertyChanged("WeekTrials");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int YesterdayActivations {
            get {
                return this.YesterdayActivationsField;
            }
            set {
                if ((this.YesterdayActivationsField.Equals(value) != true)) {
                    this.YesterdayActivationsField = value;
                    this.RaisePropertyChanged("YesterdayActivations");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int YesterdaySales {
            get {
                return this.YesterdaySalesField;
            }
            set {
                if ((this.YesterdaySalesField.Equals(value) != true)) {
                    this.YesterdaySalesField = value;
                    this.RaisePropertyChanged("YesterdaySales");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int YesterdayTrials {
            get {
                return this.YesterdayTrialsField;
            }
            set {
                if ((this.YesterdayTrialsField.Equals(value) != true)) {
                    this.YesterdayTrialsField = value;
                    this.RaisePropertyChanged("YesterdayTrials");
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

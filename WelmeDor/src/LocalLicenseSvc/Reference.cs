namespace P2ADataLinq.LicenseSvc {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Product", Namespace="http://schemas.datacontract.org/2004/07/P2ALicMgr")]
    public class Product : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Product_TypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<decimal> PriceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string License_TypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Custom_FieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Currency_CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Product_Image_URLField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Sales_Page_URLField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> Created_AtField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> Updated_AtField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TrialKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Subscription[] SubscriptionsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private License[] LicensesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Order[] OrdersField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                if ((object.ReferenceEquals(this.extensionDataField, value) != true)) {
                    this.extensionDataField = value;
                    this.RaisePropertyChanged("ExtensionData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this.IdField;
            }
            set {
                if ((this.IdField.Equals(value) != true)) {
                    this.IdField = value;
                    this.RaisePropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Product_Type {
            get {
                return this.Product_TypeField;
            }
            set {
                if ((object.ReferenceEquals(this.Product_TypeField, value) != true)) {
                    this.Product_TypeField = value;
                    this.RaisePropertyChanged("Product_Type");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                if ((object.ReferenceEquals(this.NameField, value) != true)) {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public string Code {
            get {
                return this.CodeField;
            }
            set {
                if ((object.ReferenceEquals(this.CodeField, value) != true)) {
                    this.CodeField = value;
                    this.RaisePropertyChanged("Code");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public System.Nullable<decimal> Price {
            get {
                return this.PriceField;
            }
            set {
                if ((this.Price.Equals(value) != true)) {
                    this.PriceField = value;
                    this.RaisePropertyChanged("Price");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public string License_Type {
            get {
                return this.License_TypeField;
            }
            set {
                if ((object.ReferenceEquals(this.License_TypeField, value) != true)) {
                    this.License_TypeField = value;
                    this.RaisePropertyChanged("License_Type");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public string Custom_Field {
            get {
                return this.Custom_FieldField;
            }
            set {
                if ((object.ReferenceEquals(this.Custom_FieldField, value) != true)) {
                    this.Custom_FieldField = value;
                    this.RaisePropertyChanged("Custom_Field");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public string Currency_Code {
            get {
                return this.Currency_CodeField;
            }
            set {
                if ((object.ReferenceEquals(this.Currency_CodeField, value) != true)) {
                    this.Currency_CodeField = value;
                    this.RaisePropertyChanged("Currency_Code");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public string Product_Image_URL {
            get {
                return this.Product_Image_URLField;
            }
            set {
                if ((object.ReferenceEquals(this.Product_Image_URLField, value) != true)) {
                    this.Product_Image_URLField = value;
                    this.RaisePropertyChanged("Product_Image_URL");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public string Sales_Page_URL {
            get {
                return this.Sales_Page_URLField;
            }
            set {
                if ((object.ReferenceEquals(this.Sales_Page_URLField, value) != true)) {
                    this.Sales_Page_URLField = value;
                    this.RaisePropertyChanged("Sales_Page_URL");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=10)]
        public System.Nullable<System.DateTime> Created_At {
            get {
                return this.Created_AtField;
            }
            set {
                if ((this.Created_At.Equals(value) != true)) {
                    this.Created_AtField = value;
                    this.RaisePropertyChanged("Created_At");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=11)]
        public System.Nullable<System.DateTime> Updated_At {
            get {
                return this.Updated_AtField;
            }
            set {
                if ((this.Updated_At.Equals(value) != true)) {
                    this.Updated_AtField = value;
                    this.RaisePropertyChanged("Updated_At");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=12)]
        public string TrialKey {
            get {
                return this.TrialKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.TrialKeyField, value) != true)) {
                    this.TrialKeyField = value;
                    this.RaisePropertyChanged("TrialKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=13)]
        public Subscription[] Subscriptions {
            get {
                return this.SubscriptionsField;
            }
            set {
                if ((object.ReferenceEquals(this.SubscriptionsField, value) != true)) {
                    this.SubscriptionsField = value;
                    this.RaisePropertyChanged("Subscriptions");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=14)]
        public License[] Licenses {
            get {
                return this.LicensesField;
            }
            set {
                if ((object.ReferenceEquals(this.LicensesField, value) != true)) {
                    this.LicensesField = value;
                    this.RaisePropertyChanged("Licenses");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public Order[] Orders {
            get {
                return this.OrdersField;
            }
            set {
                if ((object.ReferenceEquals(this.OrdersField, value) != true)) {
                    this.OrdersField = value;
                    this.RaisePropertyChanged("Orders");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Subscription", Namespace="http://schemas.datacontract.org/2004/07/P2ALicMgr")]
    public class Subscription : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> Product_IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<decimal> Trial_PriceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Trial_FrequencyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> Trial_Number_of_OccurrencesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<decimal> Recurring_PriceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Frequency_IntervalField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<decimal> Frequency_ValueField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Recurring_TypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> No_Of_OccurrencesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> Access_All_ProductsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> Access_Subset_ProductsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ComponentsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> Perform_RedirectField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Redirect_URLField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Custom_FieldField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Currency_CodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Product_Image_URLField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Instant_Buy_URLField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string Sales_Page_URLField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> Affiliate_SellableField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> Commission_RateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> Created_AtField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> Updated_AtField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Order[] OrdersField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                if ((object.ReferenceEquals(this.extensionDataField, value) != true)) {
                    this.extensionDataField = value;
                    this.RaisePropertyChanged("ExtensionData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return this.IdField;
            }
            set {
                if ((this.IdField.Equals(value) != true)) {
                    this.IdField = value;
                    this.RaisePropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                if ((object.ReferenceEquals(this.NameField, value) != true)) {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> Product_Id {
            get {
                return this.Product_IdField;
            }
            set {
                if ((this.Product_Id.Equals(value) != true)) {
                    this.Product_IdField = value;
                    this.RaisePropertyChanged("Product_Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<decimal> Trial_Price {
            get {
                return this.Trial_PriceField;
            }
            set {
                if ((this.Trial_Price.Equals(value) != true)) {
                    this.Trial_PriceField = value;
                    this.RaisePropertyChanged("Trial_Price");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public string Trial_Frequency {
            get {
                return this.Trial_FrequencyField;
            }
            set {
                if ((object.ReferenceEquals(this.Trial_FrequencyField, value) != true)) {
                    this.Trial_FrequencyField = value;
                    this.RaisePropertyChanged("Trial_Frequency");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public System.Nullable<int> Trial_Number_of_Occurrences {
            get {
                return this.Trial_Number_of_OccurrencesField;
            }
            set {
                if ((this.Trial_Number_of_Occurrences.Equals(value) != true)) {
                    this.Trial_Number_of_OccurrencesField = value;
                    this.RaisePropertyChanged("Trial_Number_of_Occurrences");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public System.Nullable<decimal> Recurring_Price {
            get {
                return this.Recurring_PriceField;
            }
            set {
                if ((this.Recurring_Price.Equals(value) != true)) {
                    this.Recurring_PriceField = value;
                    this.RaisePropertyChanged("Recurring_Price");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public string Frequency_Interval {
            get {
                return this.Frequency_IntervalField;
            }
            set {
                if ((object.ReferenceEquals(this.Frequency_IntervalField, value) != true)) {
                    this.Frequency_IntervalField = value;
                    this.RaisePropertyChanged("Frequency_Interval");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
        public System.Nullable<decimal> Frequency_Value {
            get {
                return this.Frequency_ValueField;
            }
            set {
                if ((this.Frequency_Value.Equals(value) != true)) {
                    this.Frequency_ValueField = value;
                    this.RaisePropertyChanged("Frequency_Value");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
        public string Recurring_Type {
            get {
                return this.Recurring_TypeField;
            }
            set {
                if ((object.ReferenceEquals(this.Recurring_TypeField, value) != true)) {
                    this.Recurring_TypeField = value;
                    this.RaisePropertyChanged("Recurring_Type");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=10)]
        public System.Nullable<int> No_Of_Occurrences {
            get {
                return this.No_Of_OccurrencesField;
            }
            set {
                if ((this.No_Of_Occurrences.Equals(value) != true)) {
                    this.No_Of_OccurrencesField = value;
                    this.RaisePropertyChanged("No_Of_Occurrences");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=11)]
        public System.Nullable<bool> Access_All_Products {
            get {
                return this.Access_All_ProductsField;
            }
            set {
                if ((this.Access_All_Products.Equals(value) != true)) {
                    this.Access_All_ProductsField = value;
                    this.RaisePropertyChanged("Access_All_Products");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=12)]
        public System.Nullable<bool> Access_Subset_Products {
            get {
                return this.Access_Subset_ProductsField;
            }
            set {
                if ((this.Access_Subset_Products.Equals(value) != true)) {
                    this.Access_Subset_ProductsField = value;
                    this.RaisePropertyChanged("Access_Subset_Products");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=13)]
        public string Components {
            get {
                return this.ComponentsField;
            }
            set {
                if ((object.ReferenceEquals(this.ComponentsField, value) != true)) {
                    this.ComponentsField = value;
                    this.RaisePropertyChanged("Components");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=14)]
        public System.Nullable<bool> Perform_Redirect {
            get {
                return this.Perform_RedirectField;
            }
            set {
                if ((this.Perform_Redirect.Equals(value) != true)) {
                    this.Perform_RedirectField = value;
                    this.RaisePropertyChanged("Perform_Redirect");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=15)]
        public string Redirect_URL {
            get {
                return this.Redirect_URLField;
            }
            set {
                if ((object.ReferenceEquals(this.Redirect_URLField, value) != true)) {
                    this.Redirect_URLField = value;
                    this.RaisePropertyChanged("Redirect_URL");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=16)]
        public string Custom_Field {
            get {
                return this.Custom_FieldField;
            }
            set {
                if ((object.ReferenceEquals(this.Custom_FieldField, value) != true)) {
                    this.Custom_FieldField = value;
                    this.RaisePropertyChanged("Custom_Field");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=17)]
        public string Currency_Code {
            get {
                return this.Currency_CodeField;
            }
            set {
                if ((object.ReferenceEquals(this.Currency_CodeField, value) != true)) {
                    this.Currency_CodeField = value;
                    this.RaisePropertyChanged("Currency_Code");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=18)]
        public string Product_Image_URL {
            get {
                return this.Product_Image_URLField;
            }
            set {
                if ((object.ReferenceEquals(this.Product_Image_URLField, value) != true)) {
                    this.Product_Image_URLField = value;
                    this.RaisePropertyChanged("Product_Image_URL");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=19)]
        public string Instant_Buy_URL {
            get {
                return this.Instant_Buy_URLField;
            }
            set {
                if ((object.ReferenceEquals(this.Instant_Buy_URLField, value) != true)) {
                    this.Instant_Buy_URLField = value;
                    this.RaisePropertyChanged("Instant_Buy_URL");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=20)]
        public string Sales_Page_URL {
            get {
                return this.Sales_Page_URLField;
            }
            set {
                if ((object.ReferenceEquals(this.Sales_Page_URLField, value) != true)) {
                    this.Sales_Page_URLField = value;
                    this.RaisePropertyChanged("Sales_Page_URL");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=21)]
        public System.Nullable<bool> Affiliate_Sellable {
            get {
                return this.Affiliate_SellableField;
            }
            set {
                if ((this.Affiliate_Sellable.Equals(value) != true)) {
                    this.Affiliate_SellableField = value;
                    this.RaisePropertyChanged("Affiliate_Sellable");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=22)]
        public System.Nullable<int> Commission_Rate {
            get {
                return this.Commission_RateField;
            }
            set {
                if ((this.Commission_Rate.Equals(value) != true)) {
                    this.Commission_RateField = value;
                    this.RaisePropertyChanged("Commission_Rate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=23)]
        public System.Nullable<System.DateTime> Created_At {
            get {
                return this.Created_AtField;
            }
            set {
                if ((this.Created_At.Equals(value) != true)) {
                    this.Created_AtField = value;
                    this.RaisePropertyChanged("Created_At");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=24)]
        public System.Nullable<System.DateTime> Updated_At {
            get {
                return this.Updated_AtField;
            }
            set {
                if ((this.Updated_At.Equals(value) != true)) {
                    this.Updated_AtField = value;
                    this.RaisePropertyChanged("Updated_At");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=25)]
        public Order[] Orders {
            get {
                return this.OrdersField;
            }
            set {
                if ((object.ReferenceEquals(this.OrdersField, value) != true)) {
                    this.OrdersField = value;
                    this.RaisePropertyChanged("Orders");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Credential", Namespace="http://schemas.datacontract.org/2004/07/P2ALicMgr")]
    public class Credential : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PwdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UserIdField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                if ((object.ReferenceEquals(this.extensionDataField, value) != true)) {
                    this.extensionDataField = value;
                    this.RaisePropertyChanged("ExtensionData");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Pwd {
            get {
                return this.PwdField;
            }
            set {
                if ((object.ReferenceEquals(this.PwdField, value) != true)) {
                    this.PwdField = value;
                    this.RaisePropertyChanged("Pwd");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserId {
            get {
                return this.UserIdField;
            }
            set {
                if ((object.ReferenceEquals(this.UserIdField, value) != true)) {
                    this.UserIdField = value;
                    this.RaisePropertyChanged("UserId");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Dashboard", Namespace="http://schemas.datacontract.org/2004/07/P2ALicMgr")]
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
                if ((object.ReferenceEquals(this.extensionDataField, value) != true)) {
                    this.extensionDataField = value;
                    this.RaisePropertyChanged("ExtensionData");
                }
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

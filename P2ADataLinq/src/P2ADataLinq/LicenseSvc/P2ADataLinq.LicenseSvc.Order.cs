using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;

namespace P2ADataLinq.LicenseSvc
{


    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [Serializable()]
    [DataContractAttribute(Namespace = "http://schemas.datacontract.org/2004/07/P2ALicMgr", Name = "Order")]
    public class Order : object, IExtensibleDataObject, INotifyPropertyChanged
    {

        [NonSerialized]
        private ExtensionDataObject extensionDataField;

        [OptionalField()]
        private int IdField;

        [OptionalField()]
        private System.Nullable<int> Customer_IdField;

        [OptionalField()]
        private string OrderNameField;

        [OptionalField()]
        private System.Nullable<int> Product_IdField;

        [OptionalField()]
        private System.Nullable<int> QtyField;

        [OptionalField()]
        private System.Nullable<decimal> DiscountField;

        [OptionalField()]
        private System.Nullable<decimal> OrderTotalPmtField;

        [OptionalField()]
        private System.Nullable<bool> RefundedField;

        [OptionalField()]
        private System.Nullable<decimal> AmtRefundedField;

        [OptionalField()]
        private string GatewayTransactionIdField;

        [OptionalField()]
        private string SubscriptionMgtURLField;

        [OptionalField()]
        private string SettledCurrencyField;

        [OptionalField()]
        private System.Nullable<decimal> SettledGrossAmtField;

        [OptionalField()]
        private System.Nullable<decimal> SettledTaxField;

        [OptionalField()]
        private System.Nullable<System.DateTime> CreatedAtField;

        [OptionalField()]
        private System.Nullable<System.DateTime> UpdatedAtField;

        [OptionalField()]
        private System.Nullable<int> subscription_idField;

        [OptionalField()]
        private System.Nullable<decimal> AccountedTaxField;

        [OptionalField()]
        private System.Nullable<decimal> SettledGatewayFeeField;

        [OptionalField()]
        private string StateField;

        [OptionalField()]
        private string GatewayField;

        [OptionalField()]
        private string PaymentMethodField;

        [OptionalField()]
        private string GifteeNameField;

        [OptionalField()]
        private string GifteeEmailField;

        [OptionalField()]
        private string ShippingAddress1Field;

        [OptionalField()]
        private string ShippingAddress2Field;

        [OptionalField()]
        private string ShippingCityField;

        [OptionalField()]
        private string ShippingRegionField;

        [OptionalField()]
        private string ShippingPostCodeField;

        [OptionalField()]
        private string ShippingCountryField;

        [OptionalField()]
        private string EUResolvedCountryField;

        [OptionalField()]
        private License[] LicensesField;

        [BrowsableAttribute(false)]
        public ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [DataMemberAttribute()]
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
        
        [DataMemberAttribute(Order=1)]
        public System.Nullable<int> Customer_Id {
            get {
                return this.Customer_IdField;
            }
            set {
                if ((this.Customer_IdField.Equals(value) != true)) {
                    this.Customer_IdField = value;
                    this.RaisePropertyChanged("Customer_Id");
                }
            }
        }
        
        [DataMemberAttribute(Order=2)]
        public string OrderName {
            get {
                return this.OrderNameField;
            }
            set {
                if ((object.ReferenceEquals(this.OrderNameField, value) != true)) {
                    this.OrderNameField = value;
                    this.RaisePropertyChanged("OrderName");
                }
            }
        }
        
        [DataMemberAttribute(Order=3)]
        public System.Nullable<int> Product_Id {
            get {
                return this.Product_IdField;
            }
            set {
                if ((this.Product_IdField.Equals(value) != true)) {
                    this.Product_IdField = value;
                    this.RaisePropertyChanged("Product_Id");
                }
            }
        }
        
        [DataMemberAttribute(Order=4)]
        public System.Nullable<int> Qty {
            get {
                return this.QtyField;
            }
            set {
                if ((this.QtyField.Equals(value) != true)) {
                    this.QtyField = value;
                    this.RaisePropertyChanged("Qty");
                }
            }
        }
        
        [DataMemberAttribute(Order=5)]
        public System.Nullable<decimal> Discount {
            get {
                return this.DiscountField;
            }
            set {
                if ((this.DiscountField.Equals(value) != true)) {
                    this.DiscountField = value;
                    this.RaisePropertyChanged("Discount");
                }
            }
        }
        
        [DataMemberAttribute(Order=6)]
        public System.Nullable<decimal> OrderTotalPmt {
            get {
                return this.OrderTotalPmtField;
            }
            set {
                if ((this.OrderTotalPmtField.Equals(value) != true)) {
                    this.OrderTotalPmtField = value;
                    this.RaisePropertyChanged("OrderTotalPmt");
                }
            }
        }
        
        [DataMemberAttribute(Order=7)]
        public System.Nullable<bool> Refunded {
            get {
                return this.RefundedField;
            }
            set {
                if ((this.RefundedField.Equals(value) != true)) {
                    this.RefundedField = value;
                    this.RaisePropertyChanged("Refunded");
                }
            }
        }
        
        [DataMemberAttribute(Order=8)]
        public System.Nullable<decimal> AmtRefunded {
            get {
                return this.AmtRefundedField;
            }
            set {
                if ((this.AmtRefundedField.Equals(value) != true)) {
                    this.AmtRefundedField = value;
                    this.RaisePropertyChanged("AmtRefunded");
                }
            }
        }
        
        [DataMemberAttribute(Order=9)]
        public string GatewayTransactionId {
            get {
                return this.GatewayTransactionIdField;
            }
            set {
                if ((object.ReferenceEquals(this.GatewayTransactionIdField, value) != true)) {
                    this.GatewayTransactionIdField = value;
                    this.RaisePropertyChanged("GatewayTransactionId");
                }
            }
        }
        
        [DataMemberAttribute(Order=10)]
        public string SubscriptionMgtURL {
            get {
                return this.SubscriptionMgtURLField;
            }
            set {
                if ((object.ReferenceEquals(this.SubscriptionMgtURLField, value) != true)) {
                    this.SubscriptionMgtURLField = value;
                    this.RaisePropertyChanged("SubscriptionMgtURL");
                }
            }
        }
        
        [DataMemberAttribute(Order=11)]
        public string SettledCurrency {
            get {
                return this.SettledCurrencyField;
            }
            set {
                if ((object.ReferenceEquals(this.SettledCurrencyField, value) != true)) {
                    this.SettledCurrencyField = value;
                    this.RaisePropertyChanged("SettledCurrency");
                }
            }
        }
        
        [DataMemberAttribute(Order=12)]
        public System.Nullable<decimal> SettledGrossAmt {
            get {
                return this.SettledGrossAmtField;
            }
            set {
                if ((this.SettledGrossAmtField.Equals(value) != true)) {
                    this.SettledGrossAmtField = value;
                    this.RaisePropertyChanged("SettledGrossAmt");
                }
            }
        }
        
        [DataMemberAttribute(Order=13)]
        public System.Nullable<decimal> SettledTax {
            get {
                return this.SettledTaxField;
            }
            set {
                if ((this.SettledTaxField.Equals(value) != true)) {
                    this.SettledTaxField = value;
                    this.RaisePropertyChanged("SettledTax");
                }
            }
        }
        
        [DataMemberAttribute(Order=14)]
        public System.Nullable<System.DateTime> CreatedAt {
            get {
                return this.CreatedAtField;
            }
            set {
                if ((this.CreatedAtField.Equals(value) != true)) {
                    this.CreatedAtField = value;
                    this.RaisePropertyChanged("CreatedAt");
                }
            }
        }
        
        [DataMemberAttribute(Order=15)]
        public System.Nullable<System.DateTime> UpdatedAt {
            get {
                return this.UpdatedAtField;
            }
            set {
                if ((this.UpdatedAtField.Equals(value) != true)) {
                    this.UpdatedAtField = value;
                    this.RaisePropertyChanged("UpdatedAt");
                }
            }
        }
        
        [DataMemberAttribute(Order=16)]
        public System.Nullable<int> subscription_id {
            get {
                return this.subscription_idField;
            }
            set {
                if ((this.subscription_idField.Equals(value) != true)) {
                    this.subscription_idField = value;
                    this.RaisePropertyChanged("subscription_id");
                }
            }
        }
        
        [DataMemberAttribute(Order=17)]
        public System.Nullable<decimal> AccountedTax {
            get {
                return this.AccountedTaxField;
            }
            set {
                if ((this.AccountedTaxField.Equals(value) != true)) {
                    this.AccountedTaxField = value;
                    this.RaisePropertyChanged("AccountedTax");
                }
            }
        }
        
        [DataMemberAttribute(Order=18)]
        public System.Nullable<decimal> SettledGatewayFee {
            get {
                return this.SettledGatewayFeeField;
            }
            set {
                if ((this.SettledGatewayFeeField.Equals(value) != true)) {
                    this.SettledGatewayFeeField = value;
                    this.RaisePropertyChanged("SettledGatewayFee");
                }
            }
        }
        
        [DataMemberAttribute(Order=19)]
        public string State {
            get {
                return this.StateField;
            }
            set {
                if ((object.ReferenceEquals(this.StateField, value) != true)) {
                    this.StateField = value;
                    this.RaisePropertyChanged("State");
                }
            }
        }
        
        [DataMemberAttribute(Order=20)]
        public string Gateway {
            get {
                return this.GatewayField;
            }
            set {
                if ((object.ReferenceEquals(this.GatewayField, value) != true)) {
                    this.GatewayField = value;
                    this.RaisePropertyChanged("Gateway");
                }
            }
        }
        
        [DataMemberAttribute(Order=21)]
        public string PaymentMethod {
            get {
                return this.PaymentMethodField;
            }
            set {
                if ((object.ReferenceEquals(this.PaymentMethodField, value) != true)) {
                    this.PaymentMethodField = value;
                    this.RaisePropertyChanged("PaymentMethod");
                }
            }
        }
        
        [DataMemberAttribute(Order=22)]
        public string GifteeName {
            get {
                return this.GifteeNameField;
            }
            set {
                if ((object.ReferenceEquals(this.GifteeNameField, value) != true)) {
                    this.GifteeNameField = value;
                    this.RaisePropertyChanged("GifteeName");
                }
            }
        }
        
        [DataMemberAttribute(Order=23)]
        public string GifteeEmail {
            get {
                return this.GifteeEmailField;
            }
            set {
                if ((object.ReferenceEquals(this.GifteeEmailField, value) != true)) {
                    this.GifteeEmailField = value;
                    this.RaisePropertyChanged("GifteeEmail");
                }
            }
        }
        
        [DataMemberAttribute(Order=24)]
        public string ShippingAddress1 {
            get {
                return this.ShippingAddress1Field;
            }
            set {
                if ((object.ReferenceEquals(this.ShippingAddress1Field, value) != true)) {
                    this.ShippingAddress1Field = value;
                    this.RaisePropertyChanged("ShippingAddress1");
                }
            }
        }
        
        [DataMemberAttribute(Order=25)]
        public string ShippingAddress2 {
            get {
                return this.ShippingAddress2Field;
            }
            set {
                if ((object.ReferenceEquals(this.ShippingAddress2Field, value) != true)) {
                    this.ShippingAddress2Field = value;
                    this.RaisePropertyChanged("ShippingAddress2");
                }
            }
        }
        
        [DataMemberAttribute(Order=26)]
        public string ShippingCity {
            get {
                return this.ShippingCityField;
            }
            set {
                if ((object.ReferenceEquals(this.ShippingCityField, value) != true)) {
                    this.ShippingCityField = value;
                    this.RaisePropertyChanged("ShippingCity");
                }
            }
        }
        
        [DataMemberAttribute(Order=27)]
        public string ShippingRegion {
            get {
                return this.ShippingRegionField;
            }
            set {
                if ((object.ReferenceEquals(this.ShippingRegionField, value) != true)) {
                    this.ShippingRegionField = value;
                    this.RaisePropertyChanged("ShippingRegion");
                }
            }
        }
        
        [DataMemberAttribute(Order=28)]
        public string ShippingPostCode {
            get {
                return this.ShippingPostCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.ShippingPostCodeField, value) != true)) {
                    this.ShippingPostCodeField = value;
                    this.RaisePropertyChanged("ShippingPostCode");
                }
            }
        }
        
        [DataMemberAttribute(Order=29)]
        public string ShippingCountry {
            get {
                return this.ShippingCountryField;
            }
            set {
                if ((object.ReferenceEquals(this.ShippingCountryField, value) != true)) {
                    this.ShippingCountryField = value;
                    this.RaisePropertyChanged("ShippingCountry");
                }
            }
        }
        
        [DataMemberAttribute(Order=30)]
        public string EUResolvedCountry {
            get {
                return this.EUResolvedCountryField;
            }
            set {
                if ((object.ReferenceEquals(this.EUResolvedCountryField, value) != true)) {
                    this.EUResolvedCountryField = value;
                    this.RaisePropertyChanged("EUResolvedCountry");
                }
            }
        }
        
        [DataMemberAttribute(EmitDefaultValue=false, Order=31)]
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

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler changed = this.PropertyChanged;
            if ((changed != null)) {
                changed(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

}

/*
 * Lets the user pick one of three fixed products with radio buttons and sends a PayPal Payments
 * Standard checkout request for it. RadioButton_Checked stores the choice in selectedProduct and
 * shows or hides the upgrade-key and buy-now panels. btnBuyNow_Click then builds a query URL from
 * selectedProduct, the seller address and the payer email box, and posts it. selectedProduct stays
 * null until a radio button has been checked, so the checked event has to run before the buy
 * button is used.
 */
using Newtonsoft.Json;
using P2ADataLinq;
using System;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using LicenseSvc = P2ADataLinq.LicenseSvc;

namespace WelmeDor.Licensing
{
	public partial class PagePurchase : Page
	{
		/// <summary>
		/// Sent URL-encoded as the business parameter, which names the PayPal account that receives
		/// the payment.
		/// </summary>
		string SellerEmail = "seller@shop.example";
        frmLicense owner;
		
        /// <summary>
        /// The selected product's Name, Code and Price become item_name, item_number and amount in
        /// the checkout URL.
        /// </summary>
        LicenseSvc.Product FullVersion = new LicenseSvc.Product()
		{
			Code = "35731",
			Currency_Code = "USD",
			License_Type = "Perpetual",
			Name = "Pilot2ATC V3",
			Price = 59.95m,
			Product_Type = "Software",
			TrialKey = "TRIAL-KEY-PLACEHOLDER"
		};
        LicenseSvc.Product UpgradeVersion = new LicenseSvc.Product()
        {
            Code = "25731",
            Currency_Code = "USD",
            License_Type = "Perpetual",
            Name = "Pilot2ATC V3 Upgrade",
            Price = 29.95m,
            Product_Type = "Software",
            TrialKey = ""
        };
        LicenseSvc.Product AnnualVersion = new LicenseSvc.Product()
        {
            Code = "35730",
            Currency_Code = "USD",
            License_Type = "Annual",
            Name = "Pilot2ATC V3 Annual",
            Price = 18.95m,
            Product_Type = "Software",
            TrialKey = ""
        };    

        /// <summary>
        /// When true, requests go to the PayPal sandbox host instead of the live one.
        /// </summary>
        bool TestMode = false;
        LicenseSvc.Product selectedProduct;

        public PagePurchase(frmLicense owner)
		{
			InitializeComponent();
			this.owner = owner;
		}

		/// <summary>
		/// Returns an empty string when the owner has no license provider. Otherwise it returns the
		/// live or sandbox webscr address followed by a _xclick (single Buy Now item) query for one
		/// unit of selectedProduct.
		/// </summary>
		string BuildPayPalRESTPurchaseMsg(LicenseSvc.Order order)
		{
			/* https://developer.paypal.com/api/nvp-soap/paypal-payments-standard/integration-guide/Appx_websitestandard_htmlvariables/ */
            string baseUrl = TestMode ? "https://www.sandbox.paypal.com/us/cgi-bin/webscr" : "https://www.paypal.com/us/cgi-bin/webscr";

            if (owner.licenseProvider == null)
			{
                return "";
			}

			System.Text.StringBuilder queryString = new System.Text.StringBuilder();
			queryString.Append(baseUrl);
			queryString.AppendFormat("?cmd={0}", "_xclick");
			queryString.AppendFormat("&business={0}", HttpUtility.UrlEncode(SellerEmail));     // PayPal Email
            queryString.AppendFormat("&payer_email={0}", HttpUtility.UrlEncode(txtPayPalEmail.Text)); // PayPal Email
            queryString.Append("&lc=US");
			queryString.Append("&no_note=0");
			queryString.Append("&currency_code=USD");			
			queryString.AppendFormat("&item_name={0}", HttpUtility.UrlEncode(selectedProduct.Name));
			queryString.AppendFormat("&item_number={0}", HttpUtility.UrlEncode(selectedProduct.Code));			
			queryString.AppendFormat("&amount={0}", selectedProduct.Price.ToString());
			// Quantity is fixed at 1, so amount is the whole charge for the product.
			queryString.AppendFormat("&quantity={0}", 1);
			return queryString.ToString();
		}		

		/// <summary>
		/// Runs for each radio button that becomes checked. The V2-license panel is visible only
		/// for a button whose content contains "Upgrade". For that button the buy-now panel is
		/// hidden while txtBaseKey is empty, judged at the moment of checking.
		/// </summary>
		private void RadioButton_Checked(object sender, RoutedEventArgs e)
		{
            var radioBtn = sender as RadioButton;
			if (radioBtn == null || !radioBtn.Content.ToString().Contains("Upgrade"))
			{
				stackV2License.Visibility = Visibility.Collapsed;
			}
			else
			{
				stackV2License.Visibility = Visibility.Visible;
			}

			if (radioBtn != null)
			{
				if (radioBtn.Content.ToString().Contains("Upgrade") && String.IsNullOrEmpty(txtBaseKey.Text))
				{
					stackBuyNow.Visibility = Visibility.Collapsed;
				}
				else
				{
					stackBuyNow.Visibility = Visibility.Visible;
				}
			}

			// The tests run in the order Full, Upgrade, Annual and the first match wins; content
			// that matches none leaves the previous selection in place.
			if (radioBtn.Content.ToString().Contains("Full"))
			{
				this.selectedProduct = FullVersion;
			}
			else if (radioBtn.Content.ToString().Contains("Upgrade"))
			{
				this.selectedProduct = UpgradeVersion;
			}
			else if (radioBtn.Content.ToString().Contains("Annual"))
			{
				this.selectedProduct = AnnualVersion;
			}
		}

		/// <summary>
		/// Posts the checkout URL with an empty body and waits on the calling thread until the
		/// request finishes; the response is not read.
		/// </summary>
		private void btnBuyNow_Click(object sender, RoutedEventArgs e)
		{			
			string url = BuildPayPalRESTPurchaseMsg(null);
            var client = new HttpClient();
            client.PostAsync(url, null).GetAwaiter().GetResult();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Microsoft.Office.Tools.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;

using Microsoft.Office.Tools.Ribbon;
using System.Windows.Forms.Integration;

using Microsoft.Office.Core;


using CoreSystem.Collections;

namespace OutlookContactsParser
{
    /// <summary>
    /// One shared instance serves every XAML use of the markup extension.
    /// </summary>
    [System.Windows.Markup.MarkupExtensionReturnType(typeof(TotalPriceConverter))]
	internal class TotalPriceConverter : System.Windows.Markup.MarkupExtension, System.Windows.Data.IValueConverter
	{
		private static TotalPriceConverter _converter;

		public override object ProvideValue(System.IServiceProvider serviceProvider)
		{
			return TotalPriceConverter._converter ?? (TotalPriceConverter._converter = new TotalPriceConverter());
		}
		/// <summary>
		/// Returns the sum of the deal prices followed by the first deal's currency, e.g. 100 and
		/// 250 in USD give "350 USD"; an empty list or a non-list gives "NaN".
		/// </summary>
		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{  
            if (!(value is System.Collections.IList))
                return "NaN";
            var list = (System.Collections.IList)value;

            if (list.Count > 0)
            {   
                DealDataAMOCRM deal_template = list.Cast<DealDataAMOCRM>().First();
                decimal ret_val = 0;
                foreach (var deal in list.Cast<DealDataAMOCRM>())
                {
                    ret_val += deal.Price;
                }
                return ret_val.ToString() + " " + deal_template.Currency;
            } 
            else
            {
                return "NaN";    
            }          
		}
		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value.ToString();
		}
	}

    [System.Windows.Markup.MarkupExtensionReturnType(typeof(TotalPriceVisibilityConverter))]
    internal class TotalPriceVisibilityConverter : System.Windows.Markup.MarkupExtension, System.Windows.Data.IValueConverter
	{
		private static TotalPriceVisibilityConverter _converter;

		public override object ProvideValue(System.IServiceProvider serviceProvider)
		{
			return TotalPriceVisibilityConverter._converter ?? (TotalPriceVisibilityConverter._converter = new TotalPriceVisibilityConverter());
		}
		/// <summary>
		/// Total price is shown only when every deal has the same, non-empty currency; an empty
		/// list counts as visible.
		/// </summary>
		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{  
            if (!(value is System.Collections.IList))
                return "Hidden";
            var list = (System.Collections.IList)value;

            if (list.Count > 0)
            {   
                DealDataAMOCRM deal_template = list.Cast<DealDataAMOCRM>().First();
                foreach (var deal in list.Cast<DealDataAMOCRM>())
                {   //если валюты различаются - то суммарная стоимость отображаться не должна
                    // Comparing against the first deal is enough, since any deal in another
                    // currency differs from it.
                    if ((deal.Currency != deal_template.Currency)||(deal.Currency.Length == 0))
                        return "Hidden";
                }
            } 
            return "Visible";
		}
		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value.ToString();
		}
	}

}

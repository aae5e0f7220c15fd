/*
 * View model for a contact shown in a WPF interface. Its single-valued fields (Name, Organization,
 * Job, Phone, IsIgnored, FromToCanonicalName) are WPF dependency properties, so bindings learn of
 * changes through the dependency property system. ExpandedByDefault and ShowPopup are plain
 * properties that raise PropertyChanged through OnChange. The Names, Organizations, Jobs and
 * Phones lists hold several candidate values and give no notice when they are changed or replaced.
 * Because the class derives from DependencyObject, its dependency properties must be read and
 * written on the thread that created the instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using MSOUtil = Microsoft.Office.Core;

namespace OutlookContactsParser
{	
	public class ContactDataAMOCRMNew : ContactDataAMOCRMBase, INotifyPropertyChanged
	{
        event PropertyChangedEventHandler PropertyChangedEvent;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { PropertyChangedEvent += value; }
            remove { PropertyChangedEvent -= value; }
        }

        protected void OnChange(string property_name)
        {
            if (PropertyChangedEvent != null)
                PropertyChangedEvent(this,
                    new PropertyChangedEventArgs(property_name));
        }

        bool _expandedByDefault = false;

        public List<string> Names { get; set; }

        public List<string> Organizations { get; set; }

        public List<string> Jobs { get; set; }

        public List<string> Phones { get; set; }

		/// <summary>
		/// Raises PropertyChanged on every assignment, even when the value does not change.
		/// </summary>
		public bool ExpandedByDefault
		{
			get
			{
				return _expandedByDefault;
			}
			set
			{
				_expandedByDefault = value;
                OnChange("ExpandedByDefault");
            }
		}

		/// <summary>
		/// Static, so one value is shared by all instances; setting it through one instance raises
		/// PropertyChanged only on that instance, and bindings on other instances are not told.
		/// </summary>
		static bool _showPopup = true;
		public bool ShowPopup
		{
			get
			{
				return _showPopup;
			}
			set
			{
				_showPopup = value;
				OnChange("ShowPopup");
			}
		}

		/// <summary>
		/// The value comes from the dependency property system and is the registered empty-string
		/// default until it is set.
		/// </summary>
		public string Name
		{
			get
			{
				return (string)this.GetValue(NameProperty); 
			}
			set
			{
				this.SetValue(NameProperty, value);
			}
		}

		public string Organization
		{
			get
			{
				return (string)this.GetValue(OrganizationProperty);
			}
			set
			{
				this.SetValue(OrganizationProperty, value);
			}
		}

		public string Job
		{
			get
			{
				return (string)this.GetValue(JobProperty);
			}
			set
			{
				this.SetValue(JobProperty, value);
			}
		}

		public string Phone
		{
			get
			{
				return (string)this.GetValue(PhoneProperty);
			}
			set
			{
				this.SetValue(PhoneProperty, value);
			}
		}

		public bool IsIgnored
		{
			get
			{
				return (bool)this.GetValue(IsIgnoredProperty);
			}
			set
			{
				this.SetValue(IsIgnoredProperty, value);
			}
		}


		public string FromToCanonicalName
		{
			get
			{
				return (string)this.GetValue(FromToCanonicalNameProperty);
			}
			set
			{
				this.SetValue(FromToCanonicalNameProperty, value);
			}
		}



		/// <summary>
		/// Each registration name must match its wrapper property's name for bindings to find it;
		/// the string properties default to an empty string and IsIgnored to false.
		/// </summary>
		public static readonly DependencyProperty NameProperty =
			DependencyProperty.Register("Name", typeof(string), typeof(ContactDataAMOCRMNew),
				new PropertyMetadata(""));


		public static readonly DependencyProperty OrganizationProperty =
			DependencyProperty.Register("Organization", typeof(string), typeof(ContactDataAMOCRMNew),
				new PropertyMetadata(""));
		public static readonly DependencyProperty JobProperty =
			DependencyProperty.Register("Job", typeof(string), typeof(ContactDataAMOCRMNew),
				new PropertyMetadata(""));

		public static readonly DependencyProperty PhoneProperty =
			DependencyProperty.Register("Phone", typeof(string), typeof(ContactDataAMOCRMNew),
				new PropertyMetadata(""));

		public static readonly DependencyProperty IsIgnoredProperty =
			DependencyProperty.Register("IsIgnored", typeof(Boolean), typeof(ContactDataAMOCRMNew),
				new PropertyMetadata(false));

		public static readonly DependencyProperty FromToCanonicalNameProperty =
			DependencyProperty.Register("FromToCanonicalName", typeof(String), typeof(ContactDataAMOCRMNew),
				new PropertyMetadata(""));


		/// <summary>
		/// The lists start empty but never null, and the dependency properties keep their
		/// registered defaults.
		/// </summary>
		public ContactDataAMOCRMNew()
		{
			Names = new List<string>();
			Organizations = new List<string>();
			Jobs = new List<string>();
			Phones = new List<string>();
		}
	}
}

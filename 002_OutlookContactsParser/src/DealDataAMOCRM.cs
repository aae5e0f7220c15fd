/*
 * Plain data holder for a CRM deal, filled by ContactDataAMOCRMEx.ParseDeals and shown with its
 * total by the price converters.
 */
using System;

namespace OutlookContactsParser
{
	public class DealDataAMOCRM
	{
		public int Id
		{
			get;
			set;
		}

		public string Text
		{
			get;
			set;
		}

		public decimal Price
		{
			get;
			set;
		}

		public string Currency
		{
			get;
			set;
		}

		public int Owner
		{
			get;
			set;
		}

		public int Responsible
		{
			get;
			set;
		}

		public string ResponsibleName
		{
			get;
			set;
		}

		public string Status
		{
			get;
			set;
		}

		public int StatusID
		{
			get;
			set;
		}

		public int SortID
		{
			get;
			set;
		}

		public DateTime Created
		{
			get;
			set;
		}

		public DateTime Changed
		{
			get;
			set;
		}

		public DealDataAMOCRM()
		{
			// The visibility converter reads Currency.Length, so it starts empty, not null.
			Text = Currency = Status = ResponsibleName = "";
		}
	}
}

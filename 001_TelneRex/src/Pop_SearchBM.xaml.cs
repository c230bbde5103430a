/*
 * Shows a picker popup of distinct strings from Search_Product.M_ProPOPList: Str0 values when the
 * page argument is "brand", otherwise Str1 values narrowed by Common_Datas.Search_Brand. A pick is
 * written back to Search_Brand or Search_MainCategory, so a brand chosen here narrows the next
 * non-brand popup.
 */
using TelneRex.ModelCS;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TelneRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Pop_SearchBM : Xamarin.CommunityToolkit.UI.Views.Popup
	{
		public ObservableCollection<Model_Product> BMList = new();

		List<string> pop_list = new();

		string Page = string.Empty;

		public Pop_SearchBM(string p_page)
		{
			InitializeComponent();

			Page = p_page;

			pop_list.Clear();

			for (int i = 0; i < Search_Product.M_ProPOPList.Count; i++)
			{
				if (Page.Equals("brand"))
				{
					pop_list.Add(Search_Product.M_ProPOPList[i].Str0);
				}
				else
				{
					pop_list.Add(Search_Product.M_ProPOPList[i].Str1);

					if (!string.IsNullOrEmpty(Common_Datas.Search_Brand))
					{
						// Keeps Str1 values whose text contains Search_Brand, ignoring case, so with
						// no brand chosen every value is listed.
						pop_list = new HashSet<string>(pop_list.Where(x => x.ToLower().Contains(Common_Datas.Search_Brand.ToLower()))).ToList();
					}
				}
			}

			// Removes duplicates left by either branch, so a repeated Str0 or Str1 value is listed
			// once.
			pop_list = new HashSet<string>(pop_list).ToList();

			LV_BMList.ItemsSource = pop_list;
		}

		private void LV_BMList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem != null)
			{
				if (Page.Equals("brand"))
				{
					Common_Datas.Search_Brand = e.SelectedItem.ToString();
				}
				else
				{ 
					Common_Datas.Search_MainCategory = e.SelectedItem.ToString();
				}
			}

			// Dismisses even when nothing is selected, which leaves the stored search values
			// unchanged.
			Dismiss("");
		}
	}
}

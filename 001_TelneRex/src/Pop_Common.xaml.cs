using TelneRex.ModelCS;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;


namespace TelneRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Pop_Common : Xamarin.CommunityToolkit.UI.Views.Popup
	{
		List<string> pop_list = new();

		string l_List = string.Empty;

		public Pop_Common(string p_List)
		{
			InitializeComponent();

			l_List = p_List;

			pop_list.Clear();

			for (int i = 0; i < Common_Datas.M_POPList.Count; i++)
			{
				// Only the "maincategory" list is narrowed by the earlier pick kept in Pop_Str.
				// Every other key lists all of M_POPList.
				if (l_List == "maincategory")
				{
					pop_list.Add(Common_Datas.M_POPList[i]);

					if (!string.IsNullOrEmpty(Common_Datas.Pop_Str))
					{
						// Keeps entries whose text contains Pop_Str, ignoring case. This runs on
						// each pass, so later entries are filtered too.
						pop_list = new HashSet<string>(pop_list.Where(x => x.ToLower().Contains(Common_Datas.Pop_Str.ToLower()))).ToList();
					}
				}
				else
				{
					pop_list.Add(Common_Datas.M_POPList[i]); 
				}
			}

			// Removes duplicates on the unfiltered path, so each value shows once.
			pop_list = new HashSet<string>(pop_list).ToList();

			LV_List.ItemsSource = pop_list;
		}

		private void LV_List_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem != null)
			{
				switch (l_List)
				{
					case "maincategory":

						Common_Datas.Search_MainCategory = e.SelectedItem.ToString();

						break;

					case "WH":

						Common_Datas.Search_WH = e.SelectedItem.ToString();

						break;

					case "GB":

						Common_Datas.Search_StrGB = e.SelectedItem.ToString();

						break;
				}

				// Stores a "maincategory" pick so the next "maincategory" popup is narrowed by it; a WH or
				// GB pick is no category and clears the narrowing.
				Common_Datas.Pop_Str = l_List == "maincategory" ? e.SelectedItem.ToString() : string.Empty;
			}
			else
			{
				// A cleared selection removes the narrowing for later popups.
				Common_Datas.Pop_Str = string.Empty;
			}

			// Closes the popup whether or not something was picked.
			Dismiss("");
		}
	}
}

/*
 * Shows an image in a square popup whose side is the shorter screen dimension, stored as the
 * dPopSize resource before InitializeComponent runs. Any "Uri: " text is removed from the name
 * before the image is loaded.
 */
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TelneRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Pop_ShowPhoto : Xamarin.CommunityToolkit.UI.Views.Popup
	{
		public Pop_ShowPhoto(string Name_str)
		{
			if (App.ScreenWidth < App.ScreenHeight)
			{ 
				Resources["dPopSize"] = new Size(App.ScreenWidth, App.ScreenWidth);   
			}
			else
			{
				Resources["dPopSize"] = new Size(App.ScreenHeight, App.ScreenHeight);
			}

			InitializeComponent();

			Name_str = Name_str.Replace("Uri: ", "");

			Set_Img(Name_str);
		}

		public async void Set_Img(string l_str)
		{
			await Common_Datas.SetImageSource(I_Img, l_str);
		}
	}
}

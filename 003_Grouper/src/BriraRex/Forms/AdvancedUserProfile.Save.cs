using System;
using System.Windows.Forms;
using BriraRex.Core;
using UsersService = Grouper.Network.UsersService;

namespace BriraRex.Forms
{
	/// <summary>
	/// The rest of AdvancedUserProfile: OK sends the fields back to the users service, coded the
	/// way OnLoad reads them.
	/// </summary>
	public partial class AdvancedUserProfile
	{
		private void okButton_Click(object sender, EventArgs e)
		{
			UsersService.AdvancedUserInfo info = new UsersService.AdvancedUserInfo();
			info.Featured = featureCheck.Checked;
			info.What = whatText.Text;
			info.Who = whoText.Text;
			info.Why = whyText.Text;
			info.Interests = interestText.Text;
			info.AIM = aimText.Text;
			info.MSN = msnText.Text;
			info.Yahoo = yahooText.Text;
			info.URL1 = url1.Text;
			info.URLDesc1 = urlDesc1.Text;
			info.URL2 = url2.Text;
			info.URLDesc2 = urlDesc2.Text;
			info.URL3 = url3.Text;
			info.URLDesc3 = urlDesc3.Text;
			info.City = cityBox.Text;
			info.Country = countryBox.SelectedIndex == -1 ? -1 : (countryBox.Items[countryBox.SelectedIndex] as Country).Code;
			info.LocationCode = zipBox.Visible ? zipBox.Text : aeroBox.Text;
			// The blank sign is sent as 255, which OnLoad turns back into the blank entry.
			info.AstrologicalSign = (byte) (astrologicalSign.SelectedIndex <= 0 ? 255 : astrologicalSign.SelectedIndex - 1);

			// Hour, Minute and Second flag which of year, month and day are known (see OnLoad);
			// 2000 is a leap year, so February 29 without a year is still a date.
			bool fYear = yearBox.SelectedIndex > 0, fMonth = monthBox.SelectedIndex > 0, fDay = dayBox.SelectedIndex > 0;
			info.DateOfBirth = new DateTime(fYear ? BaseYear + yearBox.SelectedIndex - 1 : 2000,
				fMonth ? monthBox.SelectedIndex : 1, fDay ? dayBox.SelectedIndex : 1,
				fYear ? 1 : 0, fMonth ? 1 : 0, fDay ? 1 : 0);

			App.AppInstance.ConnManager.SetAdvancedUserProfile(App.AppInstance.CurrentUser,
				App.AppInstance.GetUserPwordHash(App.AppInstance.CurrentUser.ID), info);
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}

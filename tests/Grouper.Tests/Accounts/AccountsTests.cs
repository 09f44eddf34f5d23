/*
 * Tests that drive accounts and groups through the SOAP proxy against a users-service fixture that
 * xUnit shares across this class's tests. NewAccount makes every account the same way: a new host
 * and its key, a verified email address, a random token that must be refused, and then the code
 * the fixture reports as mailed. The login test checks good, wrong and unknown credentials. The
 * group test checks a taken group name, an edit by a non-member, and an edit of an unknown group.
 */
using System;
using Grouper.Network;
using Grouper.Network.UsersService;
using Xunit;
using Proxy = Grouper.Network.UsersService.UsersService;

namespace Grouper.Tests.Accounts
{
	// Accounts and groups through the program's own SOAP proxy, against the stand-in.
	public class AccountsTests : IClassFixture<UsersServiceFixture>
	{
		readonly UsersServiceFixture _service;

		public AccountsTests(UsersServiceFixture service)
		{
			_service = service;
		}

		Proxy Connect()
		{
			Proxy us = new Proxy();
			// Each call to Connect gives a new proxy aimed at the fixture's URL, so no proxy state
			// carries over from one test to another.
			us.Url = _service.Url;
			return us;
		}

		UserInfo NewAccount(Proxy us, string email, string hash)
		{
			HostID host;
			string key;
			Assert.Equal(CreateHostResCode.OK, us.CreateHost2(new HostCreationInfo(), out host, out key));
			bool exists;
			Assert.Equal(VerifyEmailResCode.OK, us.VerifyEmailAddress(email, false, out exists));
			UserInfo user;
			int invitations;
			// The service must refuse a random token before the real one is tried, so an account
			// is never made without the code from the verification mail.
			Assert.Equal(CreateAccountResCode.InvalidEmailtoken, us.CreateAccount2(new AccountCreationInfo { IdHost = host, Key = key, Nickname = email, PwordHash = hash, IdToken = Guid.NewGuid() }, out user, out invitations));
			// Host, key, nickname and hash are the same as before; only the token changes, to the
			// code the fixture took from the mail sent to this address.
			Assert.Equal(CreateAccountResCode.OK, us.CreateAccount2(new AccountCreationInfo { IdHost = host, Key = key, Nickname = email, PwordHash = hash, IdToken = _service.MailedCode(email, "verification") }, out user, out invitations));
			return user;
		}

		[Fact]
		public void AccountMadeWithTheMailedCodeLogsInAndAWrongPasswordIsRefused()
		{
			Proxy us = Connect();
			UserInfo ann = NewAccount(us, "ann@example.org", "HA");
			UserInfoNew info;
			UserEmailsInfo emails;
			short maxGroups, maxMembers;
			Assert.Equal(LoginValidAccountResCode.OK, us.LoginValidAccount("ann@example.org", "HA", out info, out emails, out maxGroups, out maxMembers));
			Assert.Equal(ann.ID, info.ID);
			Assert.Equal(LoginValidAccountResCode.BadPassword, us.LoginValidAccount("ann@example.org", "HB", out info, out emails, out maxGroups, out maxMembers));
			Assert.Equal(LoginValidAccountResCode.UnrecognizedUser, us.LoginValidAccount("nobody@example.org", "HA", out info, out emails, out maxGroups, out maxMembers));
		}

		[Fact]
		public void GroupNamesAreTakenOnceAndOnlyMembersEditAGroup()
		{
			Proxy us = Connect();
			UserInfo cy = NewAccount(us, "cy@example.org", "HC");
			UserInfo di = NewAccount(us, "di@example.org", "HD");
			GroupID group, other;
			DateTime created;
			Assert.Equal(CreateGroupResCode.OK, us.CreateGroup1(cy.ID, "HC", new GroupInfo { Name = "Cy's group" }, out group, out created));
			Assert.Equal(CreateGroupResCode.GroupExists, us.CreateGroup1(di.ID, "HD", new GroupInfo { Name = "Cy's group" }, out other, out created));
			// di is not a member of cy's group, so the edit is refused even with di's right
			// password.
			Assert.Equal(GroupOpResCode.UnahuthorizedUser, us.UpdateGroupProfile(di.ID, "HD", new GroupInfo { ID = group, Name = "mine" }));
			// cy passes the membership check on cy's own group, so this refusal comes from the
			// group ID alone.
			Assert.Equal(GroupOpResCode.UnrecognizedGroupId, us.UpdateGroupProfile(cy.ID, "HC", new GroupInfo { ID = new GroupID(999999), Name = "x" }));
		}
	}
}

using System;
using System.IO;
using System.Threading;
using Grouper.Network.UsersService;
using Grouper.Tests.Accounts;
using Grouper.Tests.Network;
using Grouper.Tests.PeerToPeer;
using Xunit;

namespace Grouper.Tests.Chat
{
	/// <summary>
	/// Two programs on 127.0.0.1 against the users web service stand-in: ann's host (the sharing
	/// library, as in PeerToPeer) makes a group and invites bob; bob is the whole program (App,
	/// its chat manager and windows) in its own application domain.
	/// </summary>
	public sealed class AnnAndBob : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "chat-" + Guid.NewGuid().ToString("N"));
		public readonly UsersServiceFixture Service = new UsersServiceFixture();
		public readonly Peer Ann;
		public readonly ChatApp Bob;
		public readonly int AnnID, BobID;

		public AnnAndBob()
		{
			try
			{
				Ann = Peer.Create("ann");
				Ann.Start(Service.Url, Path.Combine(Folder, "ann"), SoapListener.FreePort());
				AnnID = Ann.CreateAccount("ann@example.org", "HA", Service.VerificationCode("ann@example.org"));
				Bob = ChatApp.Create("bob");
				Bob.Start(Service.Url, Path.Combine(Folder, "bob"));
				BobID = Bob.CreateAccount("bob@example.org", "HB", Service.VerificationCode("bob@example.org"));

				Ann.CreateGroupAndInvite("friends", "bob@example.org");
				Bob.AcceptInvitation(Service.MailedCode("bob@example.org", "Invitation"));
			}
			catch (Exception)
			{
				Dispose();
				throw;
			}
		}

		public void Dispose()
		{
			if (Bob != null)
				try { Bob.Stop(); } catch (Exception) { }
			if (Ann != null)
				try { Ann.Stop(); } catch (Exception) { }
			Service.Dispose();
			try { Directory.Delete(Folder, true); } catch (Exception) { }
		}
	}

	public class ChatTests : IClassFixture<AnnAndBob>
	{
		private readonly AnnAndBob users;

		public ChatTests(AnnAndBob users)
		{
			this.users = users;
			Assert.True(users.Bob.WaitOnline(users.AnnID, 15000), "ann is not online for bob");
			Assert.True(users.Ann.WaitOnline(users.BobID, 15000), "bob is not online for ann");
		}

		[Fact]
		public void MessageFromTheOtherProgramShowsInTheChatWindowWithItsSender()
		{
			// what ann's chat window sends (IMManager.MakeChat): her status, Available, and the RTF text
			Assert.True(users.Ann.SendXml(users.BobID, "<chat status=\"1\">{\\rtf1 hello bob}</chat>"));
			string str = users.Bob.WaitConversation(users.AnnID, "hello bob", 15000);
			Assert.NotNull(str);
			Assert.Contains("hello bob", str);
		}

		[Fact]
		public void TextSentFromTheChatWindowReachesTheOtherProgram()
		{
			Assert.True(users.Bob.Say(users.AnnID, "{\\rtf1 hi ann}"));
			string str = users.Ann.WaitMessage("chat", 15000);
			Assert.NotNull(str);
			Assert.Contains("hi ann", str);
			Assert.Contains("status=\"1\"", str);
		}

		[Fact]
		public void GroupMessageShowsInTheGroupsChatWindow()
		{
			users.Bob.JoinGroupChat();
			// to no user: every other host of the group
			Assert.True(users.Ann.SendXml(0, "<chat status=\"1\">{\\rtf1 hello friends}</chat>"));
			string str = users.Bob.WaitConversation(0, "hello friends", 15000);
			Assert.NotNull(str);
			Assert.Contains("hello friends", str);
		}

		[Fact]
		public void GroupMailFromTheEmailFormReachesTheOtherMember()
		{
			users.Bob.EmailGroup("Picnic", "Saturday at noon");
			// the stand-in's log is read from its output as it comes
			for (int t = 0; t < 5000 && !users.Service.Log.Contains("Saturday at noon"); t += 100)
				Thread.Sleep(100);
			Assert.Matches("MAIL to <ann@example\\.org>[^\n]*\\[friends\\] Picnic", users.Service.Log);
			Assert.Contains("Saturday at noon", users.Service.Log);
		}
	}
}

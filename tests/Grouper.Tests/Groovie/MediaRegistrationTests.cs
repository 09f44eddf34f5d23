/*
 * Checks how media extension registrations resolve to source filters. Each
 * RegsiteredMediaExtension maps one extension to a filter GUID until it is disposed. Nesting two
 * for the same extension restores the outer one when the inner is disposed. While a
 * QTFileRegistration is in force, other QuickTime extensions resolve to the filter registered for
 * .mov. Once everything is disposed, lookups return Guid.Empty.
 */
using System;
using Grouper.GroovieLib;
using Xunit;

namespace Grouper.Tests.Groovie
{
	public class MediaRegistrationTests
	{
		/// <summary>
		/// Any two distinct GUIDs serve; the tests only compare them.
		/// </summary>
		static readonly Guid sSourceA = new Guid("11111111-2222-3333-4444-555555555555");
		static readonly Guid sSourceB = new Guid("66666666-7777-8888-9999-AAAAAAAAAAAA");

		[Fact]
		public void QuickTimeExtensionsBorrowTheRegisteredSourceFilterWhileRegistered()
		{
			Assert.True(QTFileRegistration.IsQTVideoExtension(".mov"));
			Assert.True(QTFileRegistration.IsQTAudioExtension(".m4a"));
			Assert.False(QTFileRegistration.IsQTVideoExtension(".avi"));

			using (new RegsiteredMediaExtension(".mov", sSourceA))
			{
				using (new QTFileRegistration())
				{
					Assert.Equal(sSourceA, RegsiteredMediaExtension.FindSourceFilter(".mp4"));
					Assert.Equal(sSourceA, RegsiteredMediaExtension.FindSourceFilter(".m4a"));
				}
				// Disposing the QuickTime registration removes the borrowed .mp4 mapping but
				// leaves .mov's own.
				Assert.Equal(Guid.Empty, RegsiteredMediaExtension.FindSourceFilter(".mp4"));
				Assert.Equal(sSourceA, RegsiteredMediaExtension.FindSourceFilter(".mov"));
			}
			Assert.Equal(Guid.Empty, RegsiteredMediaExtension.FindSourceFilter(".mov"));
		}

		[Fact]
		public void DisposingARegistrationPutsBackTheOneBefore()
		{
			using (new RegsiteredMediaExtension(".grptest", sSourceA))
			{
				using (new RegsiteredMediaExtension(".grptest", sSourceB))
				{
					Assert.Equal(sSourceB, RegsiteredMediaExtension.FindSourceFilter(".grptest"));
				}
				Assert.Equal(sSourceA, RegsiteredMediaExtension.FindSourceFilter(".grptest"));
			}
			Assert.Equal(Guid.Empty, RegsiteredMediaExtension.FindSourceFilter(".grptest"));
		}
	}
}

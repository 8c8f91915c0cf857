/*
 * Checks helpers that need no window open: CSV rows, stored settings, and the language tables with
 * their error cases.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace CallSMSBlocker.Tests
{
	public class RuleTests
	{
		[Fact]
		public void CsvQuotesFieldsWithSpacesOrCommasAndSplitsThemBack()
		{
			string row = Utility.CSV.BuildRow(new object[] { "Rossi, Mario", null, "+39 333", 12 });
			// Fields with a comma or a space are quoted, null becomes an empty field and 12 is
			// written as its text.
			Assert.Equal("\"Rossi, Mario\",,\"+39 333\",12", row);
			Assert.Equal(new[] { "Rossi, Mario", "", "+39 333", "12" }, Utility.CSV.SplitRow(row));
			// A field that opens a quote and never closes it is dropped, leaving only "a".
			Assert.Equal(new[] { "a" }, Utility.CSV.SplitRow("a,\"b,c"));
			string[] quoted = { "Mario \"Bubba\"", "\"Bo\"", "say \"hi\", Cy" };
			// Quotes inside fields survive a BuildRow then SplitRow round trip unchanged.
			Assert.Equal(quoted, Utility.CSV.SplitRow(Utility.CSV.BuildRow(quoted)));
		}

		[Fact]
		public void SettingsGiveTheDefaultUntilAValueIsSaved()
		{
			// Reset clears stored settings, so the first reads return the defaults 7 and true.
			Device.Reset();
			const string App = @"Ralbevan\CSB";
			Assert.Equal(7, Utility.RegSetting.GetSetting(App, "Test", "Number", 7));
			Assert.True(Utility.RegSetting.GetSetting(App, "Test", "Flag", true));
			Utility.RegSetting.SaveSetting(App, "Test", "Number", 3);
			Utility.RegSetting.SaveSetting(App, "Test", "Flag", false);
			Utility.RegSetting.SaveSetting(App, "Test", "Text", "Don't disturb");
			Assert.Equal(3, Utility.RegSetting.GetSetting(App, "Test", "Number", 7));
			Assert.False(Utility.RegSetting.GetSetting(App, "Test", "Flag", true));
			Assert.Equal("Don't disturb", Utility.RegSetting.GetSetting(App, "Test", "Text", ""));
		}

		[Fact]
		public void EveryLanguageHasEveryTextAndAMissingLanguageIsRefused()
		{
			string[] keys;
			using (var reader = new StreamReader(typeof(Form1).Assembly.GetManifestResourceStream("CallSMSBlocker.Resources.Strings.en.txt")))
			{
				// Every line holding "=" gives a key, the text before its first "="; 78 keys are
				// expected.
				keys = reader.ReadToEnd().Split('\n').Where(l => l.Contains("=")).Select(l => l.Substring(0, l.IndexOf('='))).ToArray();
			}
			Assert.Equal(78, keys.Length);
			foreach (string language in new[] { "it", "en", "fr", "de", "es", "zh-CHS", "zh-CHT" })
			{
				// Each language must give non-blank text for every key, and its warning text must
				// keep the {0} placeholder.
				Resources.LoadResource.Language = language;
				Assert.All(keys, key => Assert.NotEqual("", Resources.LoadResource.GetString(key).Trim()));
				Assert.Contains("{0}", Resources.LoadResource.GetString("LanguageWarning"));
			}

			Resources.LoadResource.Language = "de";
			// An unknown language code throws ArgumentException and leaves the previous language,
			// de, in place.
			Assert.Throws<ArgumentException>(() => Resources.LoadResource.Language = "xx");
			Assert.Equal("de", Resources.LoadResource.Language);
			Assert.Throws<ArgumentException>(() => Resources.LoadResource.GetString("NoSuchKey"));
			// Language is static, so it is set back to en for other tests that compare English
			// texts.
			Resources.LoadResource.Language = "en";
		}
	}
}

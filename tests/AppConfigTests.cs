/*
 * Saves an AppConfig, strips the UseScaledDPS element from the file and reads it back: the kept
 * value returns, and the stripped one reads true.
 */
using System.IO;
using Xunit;

namespace FrogDMG.Tests
{
	public class AppConfigTests
	{
		[Fact]
		public void SavedSettingsComeBackAndMissingOnesTakeTheirDefault()
		{
			string sFile = Path.GetTempFileName();
			AppConfig acSaved = new AppConfig();
			acSaved.MinDamageInRaid = 1234;
			acSaved.UseScaledDPS = false;
			AppConfig.Serialize(sFile, acSaved);
			// A file saved before UseScaledDPS existed has no such element.
			File.WriteAllLines(sFile, System.Array.FindAll(File.ReadAllLines(sFile), s => !s.Contains("UseScaledDPS")));

			AppConfig acRead = AppConfig.Deserialize(sFile);
			File.Delete(sFile);

			Assert.Equal(1234, acRead.MinDamageInRaid);
			Assert.True(acRead.UseScaledDPS);
			// The file is already deleted, so Deserialize of a missing file is expected to give
			// null.
			Assert.Null(AppConfig.Deserialize(sFile));
		}
	}
}

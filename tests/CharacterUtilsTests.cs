/*
 * Checks name-to-character parsing, the Rasimov index-name round trip, and that the character
 * count is 4.
 */
using LoF;
using Xunit;

public class CharacterUtilsTests
{
	[Fact]
	public void CharacterNamesAndCountLeaveOutAll()
	{
		Assert.Equal(CharacterEnum.Mukai, scr_CharacterUtils.CharacterFromString("Mukai"));
		Assert.Equal((int)CharacterEnum.Rasimov, scr_CharacterUtils.CharIdxFromString(scr_CharacterUtils.StringFromCharIdx((int)CharacterEnum.Rasimov)));
		Assert.Equal(4, scr_CharacterUtils.QtyCharacters());
	}
}

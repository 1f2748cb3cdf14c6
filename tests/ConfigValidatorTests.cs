/*
 * ConfigValidator's rules: the [Tests= ... ] wrapper, comments and blank lines, the long form with
 * any name, and the short form whose name must be a known test with one integer.
 */
using Xunit;

namespace ramtest_gui.Tests
{
    public class ConfigValidatorTests
    {
        [Theory]
        [InlineData("", false)]
        [InlineData("   \n  ", false)]
        [InlineData("idleTest(10)", false)]
        [InlineData("[Tests=\nidleTest(10)", false)]
        [InlineData("[Tests=]", true)]
        [InlineData("// header\r\n\r\n[Tests= // start\r\nidleTest(10) // one\r\n]\r\n", true)]
        [InlineData("[Tests=\nanyName(1,2,3,0xFF,a)\n]", true)]
        [InlineData("[Tests=\nanyName(1,2,3,a,b,c)\n]", false)]
        [InlineData("[Tests=\nidleTest(x)\n]", false)]
        [InlineData("[Tests=\nidleTest()\n]", false)]
        [InlineData("[Tests=\nidletest(10)\n]", false)]
        [InlineData("[Tests=\nidleTest 10\n]", false)]
        [InlineData("[Tests=\nidleTest)10(\n]", false)]
        public void ChecksTheWrapperAndEachTestLine(string config, bool valid)
        {
            Assert.Equal(valid, ConfigValidator.IsValidConfigFormat(config, ConfigSettingsForm.terms));
        }

        [Fact]
        public void DefaultConfigIsValid()
        {
            Assert.True(ConfigValidator.IsValidConfigFormat(Form1.defaultConfig, ConfigSettingsForm.terms));
        }
    }
}

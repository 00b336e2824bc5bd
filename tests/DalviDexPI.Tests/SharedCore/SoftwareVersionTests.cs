/*
 * Checks SoftwareVersion.IsHigher on parsed version strings, comparing the parts as numbers so
 * that 1.10.0 ranks above 1.9.12, a fourth part decides when the first three match, and an equal
 * version is not higher.
 */
using SharedCore.Model;
using Xunit;

namespace DalviDexPI.Tests.SharedCore
{
    public class SoftwareVersionTests
    {
        [Theory]
        [InlineData("2.0.0", "1.9.9", true)]
        [InlineData("1.10.0", "1.9.12", true)]
        [InlineData("1.2.3.5", "1.2.3.4", true)]
        [InlineData("1.2.3", "1.2.3", false)]
        [InlineData("1.2.2", "1.2.3", false)]
        [InlineData("1.3", "1.2.3", false)]
        public void IsHigherComparesFromMajorToBuild(string version, string current, bool expected)
        {
            Assert.Equal(expected, SoftwareVersion.Build(version).IsHigher(SoftwareVersion.Build(current)));
        }
    }
}

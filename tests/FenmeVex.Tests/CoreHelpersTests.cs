/*
 * Checks two string extension helpers and what the core reports for the default edition, using
 * only the test config.
 */
using VellaLix.Utils;
using VellaLix.Utils.Common;
using Xunit;

namespace FenmeVex.Tests
{
    public class CoreHelpersTests
    {
        [Fact]
        public void StringHelpers()
        {
            // The #, backslash, & and ? are dropped while letters and the space stay, so "a#b\\
            // &c?" becomes "ab c".
            Assert.Equal("ab c", "a#b\\ &c?".RemoveSpecialCharacters());
            Assert.Equal("ef", "abcdef".GetLast(2));
            // Asking for as many trailing characters as the string holds returns the whole string.
            Assert.Equal("abc", "abc".GetLast(3));
        }

        [Fact]
        public void DefaultEditionIsNotACustomApp()
        {
            // The tests' config names no edition, so the default key "torrera" applies.
            Assert.Equal("torrera", VersionUtil.CustomerizedKey);
            Assert.False(CustomAppUri.GetInstance().IsCustomApp());
            Assert.False(CustomAppUri.GetInstance().IsNeedGetZoneDomain());
            Assert.Equal("server.vendor.example", CustomAppUri.GetInstance().GetServerAddress());
            Assert.Equal(string.Empty, CustomAppUri.GetInstance().GetMyFolderUrl());
        }
    }
}

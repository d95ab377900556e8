using System.Drawing;
using System.Drawing.Imaging;
using FenmeVex.Util;
using Xunit;

namespace FenmeVex.Tests
{
    /// <summary>The login window's captcha (its source is compiled in: the program's assembly needs WPF, which Mono lacks).</summary>
    public class ValidCodeTests
    {
        [Fact]
        public void CodeOfTheAskedLengthAndKindAndItsImage()
        {
            var code = new ValidCode(4, ValidCode.CodeType.Alphas);
            Assert.Matches("^[A-Z]{4}$", code.CheckCode);
            using (var stream = code.CreateCheckCodeImage())
            using (var image = Image.FromStream(stream))
            {
                Assert.Equal(ImageFormat.Png, image.RawFormat);
                Assert.Equal(90, image.Width);
            }
        }
    }
}

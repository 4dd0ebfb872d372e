/*
 * Checks SOLRANEXContract's two guards: Requires throws the requested exception type with the
 * given message only when the condition is false, and Validate returns the condition and passes
 * the data to its callback only when it is false.
 */
using System;
using SOLRANEX.Core.Validation;
using Xunit;

namespace SOLRANEX.Tests.Core
{
    public class SOLRANEXContractTests
    {
        [Fact]
        public void Requires_ThrowsTheGivenExceptionWithTheMessage_OnlyWhenFalse()
        {
            // A true condition must not throw, even though an exception type and a message are
            // given.
            SOLRANEXContract.Requires<ArgumentOutOfRangeException>(true, "never");

            var e = Assert.Throws<InvalidOperationException>(() => SOLRANEXContract.Requires<InvalidOperationException>(false, "Height cannot be less than one."));
            Assert.Equal("Height cannot be less than one.", e.Message);
        }

        [Theory]
        [InlineData(true, null)]
        [InlineData(false, "The Name field is required.")]
        public void Validate_ReturnsTheConditionAndReportsTheDataOnlyWhenFalse(bool condition, string expected)
        {
            object reported = null;

            // reported stays null unless the callback runs, which tells the two theory rows apart.
            var result = SOLRANEXContract.Validate(condition, data => reported = data, "The Name field is required.");

            Assert.Equal(condition, result);
            Assert.Equal(expected, reported);
        }
    }
}

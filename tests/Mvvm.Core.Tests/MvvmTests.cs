/*
 * Checks that once the shared fixture has set System.Mvvm.Current, assigning another application
 * throws InvalidOperationException and the fixture's application stays in place.
 */
using System;
using Mvvm.Core.Tests.Helpers;
using Xunit;

namespace Mvvm.Core.Tests
{
    [Collection(MvvmCollection.Name)]
    public class MvvmTests
    {
        private readonly MvvmFixture _fixture;

        public MvvmTests(MvvmFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void CurrentRefusesASecondApplication()
        {
            Assert.Throws<InvalidOperationException>(() => System.Mvvm.Current = new InlineApplication(null));

            Assert.Same(_fixture.Application, System.Mvvm.Current);
        }
    }
}

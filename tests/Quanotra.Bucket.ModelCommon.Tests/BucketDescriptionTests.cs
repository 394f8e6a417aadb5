using Xunit;

namespace Quanotra.Bucket.ModelCommon.Tests
{
    public class BucketDescriptionTests
    {
        [Fact]
        public void With_KeepsInstanceWhenUnchangedAndResetsByDefault()
        {
            var description = new BucketDescription("id", "name", "text", "a@b.ch", BucketStatus.Disabled, 7);

            Assert.Same(description, description.With(null, null));

            var reset = description.With();
            Assert.Equal(BucketStatus.Enabled, reset.Status);
            Assert.Equal(0, reset.SequenceId);
            Assert.Equal("a@b.ch", reset.OwnerEmail);
            Assert.Equal(8, description.With(null, 8).SequenceId);
        }
    }
}
